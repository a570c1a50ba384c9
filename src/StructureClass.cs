/*
 * Drives one placed structure: each frame Update takes one of three paths, the construction path
 * while upgradingTo is set, and otherwise the simulation or build path chosen by GameController
 * flags. In build mode an intact structure heals and generates energy into local storage. Overflow
 * goes to its network through the GameController, and a player tap moves stored energy into the
 * global pool. Upgrades start in InitUpgradeTo or ContinueUpgradeTo, which apply the new stats at
 * once and set upgradingTo, and UnderConstructionUpdate finishes them through UpgradeTo.
 * StructureConnector triggers fill connections and the direction flags, and SetImage redraws the
 * sprites after each state change.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class StructureClass : MonoBehaviour {
	[HideInInspector]
	public GameController gameController;
	[ReadOnly]
	public int objectID;
	public string structureType;
	[ReadOnly]
	public string structureLevel = "1";
	[ReadOnly]
	public bool broken;
	[AlertIfNull]
	public HealthScript healthScript;
	[HideInInspector]
	public GameObject buildingGroup;
	/// <summary>
	/// Energy held locally, kept between 0 and energyStorageCapacity by StoreEnergy and drained by
	/// CollectEnergy or BreakStructure.
	/// </summary>
	public float energyInStorage;
	[ReadOnly]
	public float energyStorageCapacity;
	[ReadOnly]
	public double energyGenerationRate;
	[ReadOnly]
	public int network;
	[ReadOnly]
	public bool showInfo;
	[ReadOnly]
	public float repairCost;
	[ReadOnly]
	public float recycleEnergy;
	/// <summary>
	/// Target level while an upgrade is in progress; any non-empty value sends Update down the
	/// construction path, and UpgradeTo(StructureUpgrade) resets it to null.
	/// </summary>
	[ReadOnly]
	public string upgradingTo;
	[ReadOnly]
	public string upgradeNotificationID;
	[ReadOnly]
	public int upgradingBot;
	[ReadOnly]
	public int buildTime;
	/// <summary>
	/// UTC completion time of the current upgrade; it is always compared against DateTime.UtcNow.
	/// </summary>
	[ReadOnly]
	public DateTime buildCompletedTime;

	public GameObject shot;
	public Transform shotSpawn;
	/// <summary>
	/// Awake overwrites this with 0.45, so inspector values are replaced.
	/// </summary>
	public float attackBuffer;
	protected Transform target;
	/// <summary>
	/// Time.time after which SimulationUnderwayUpdate may call Fire again.
	/// </summary>
	protected float nextFire;
	protected bool canAttack;
	[ReadOnly]
	public float fireRate;
	[ReadOnly]
	public float attackPower;
	[ReadOnly]
	public float range;
	[ReadOnly]
	public int caps;

	/// <summary>
	/// Enemies reported by the range trigger; entries can turn null once an enemy is destroyed,
	/// which GetClosestEnemy skips and RemoveNullEnemies purges.
	/// </summary>
	public List<EnemyClass> enemiesInRange = new List<EnemyClass>();
	public CapsuleCollider rangeCollider;

	private AudioSource audioSource;

	/// <summary>
	/// objectIDs of neighbouring structures whose connectors touch this one, with no duplicates.
	/// </summary>
	[ReadOnly]
	public List<int> connections;
	/// <summary>
	/// One flag per connector side, written by StructureConnector on trigger enter and exit.
	/// </summary>
	[HideInInspector]
	public bool upC, rightC, downC, leftC, upRightC, upLeftC, rightUpC, rightDownC, downRightC, downLeftC, leftUpC, leftDownC;

	[AlertIfNull]
	public SpriteRenderer baseSpriteOutlineRend;
	public SpriteRenderer baseSpriteColorRend;
	[AlertIfNull]
	public SpriteRenderer brokenSpriteRend;
	public SpriteRenderer turretSpriteOutlineRend;
	public SpriteRenderer turretSpriteColorRend;
	public SpriteRenderer energyReadySpriteRend;
	[AlertIfNull]
	public GameObject structureSelectedImage;
	public SpriteRenderer rangeSpriteRend;
	public ConnectionImagesManager cim;

	public RectTransform amountMarkerPrefab;
	public GameObject collectionFountainPrefab;

	/// <summary>
	/// Later methods dereference gameController without checking, so a missing controller is only
	/// logged here.
	/// </summary>
	public virtual void Awake() {
		connections = new List<int>();
		GameObject go = GameObject.FindWithTag ("GameController");
		if (go != null) {
			gameController = go.GetComponent<GameController> ();
		}
		if (gameController == null) {
			Debug.Log ("Cannot Find Game Controller");
		}
		attackBuffer = 0.45f;
	}

	/// <summary>
	/// The instance ID becomes objectID, the value other structures pass to MakeConnection and
	/// RemoveConnection.
	/// </summary>
	public virtual void Start() {
		objectID = gameObject.GetInstanceID ();

		baseSpriteOutlineRend.enabled = true;
		if (baseSpriteColorRend != null) {
			baseSpriteColorRend.enabled = true;
		}
		audioSource = GetComponent<AudioSource> ();

		SetImage ();
		SetRange ();
	}
	 
	/// <summary>
	/// While an upgrade is in progress, no healing, energy production or firing happens; only the
	/// construction check runs.
	/// </summary>
	public virtual void Update () {
		if (string.IsNullOrEmpty(upgradingTo)) {
			if (gameController.simulationMode) {
				SimulationModeUpdate ();
				if (gameController.simulationUnderway) {
					SimulationUnderwayUpdate ();
				}
			} else {
				BuildModeUpdate ();
			}
		} else if (!string.IsNullOrEmpty(upgradingTo)) {
			UnderConstructionUpdate ();
		}
	}

	public virtual void LateUpdate() {
	}

	public virtual void SimulationModeUpdate() {
	}

	public virtual void SimulationUnderwayUpdate() {
		// Time.time > nextFire is the cooldown gate, and a destroyed target fails the Unity object
		// test and stops firing.
		if (!broken && canAttack && target && Time.time > nextFire) {
			Fire ();
		}
	}

	public virtual void BuildModeUpdate() {
		if (!broken) {
			healthScript.AutoHeal ();
			ProduceEnergy ();
		}
	}

	/// <summary>
	/// Finishes the upgrade when the building group refresh reports true, clearing the builder bot
	/// first, or when no bot is recorded as building this structure.
	/// </summary>
	public virtual void UnderConstructionUpdate() {
		if (RefreshBuildingGroup ()) {
			gameController.purgo.ClearBuilderBot (this);
			UpgradeTo (upgradingTo);
		} else if (!gameController.purgo.BotIsBuildingStructure (this)) {
			UpgradeTo (upgradingTo);
		}
	}

	/// <summary>
	/// All clips share one AudioSource, so a new clip replaces the one playing.
	/// </summary>
	public void PlayClip(AudioClip clip) {
		if (AudioManager.instance.soundFx) {
			audioSource.clip = clip;
			audioSource.Play();
		}
	}

	/// <summary>
	/// Turns the parent of the turret outline renderer toward the target, so this needs a turret
	/// renderer and a non-null target.
	/// </summary>
	public virtual void SetTarget(Transform newTarget) {
		target = newTarget;
		turretSpriteOutlineRend.gameObject.transform.parent.LookAt (target.position);
	}

	public virtual void Fire() {
	}

	/// <summary>
	/// Enemies are recorded only while the structure can attack, is intact and is not upgrading;
	/// duplicates are ignored, and each new enemy re-picks the closest as target.
	/// </summary>
	public virtual void AddEnemy(EnemyClass enemy) {
		if (canAttack && !broken && string.IsNullOrEmpty(upgradingTo)) {
			if (enemiesInRange.Contains (enemy)) {
				return;
			}
			enemiesInRange.Add (enemy);
			if (enemiesInRange.Count > 0) {
				SetTarget (GetClosestEnemy ());
			} else
				return;
		}
	}

	public virtual void RemoveEnemy(EnemyClass enemy) {
		enemiesInRange.Remove (enemy);
	}

	public virtual void OnEnemyEnterRange(EnemyClass enemy) {
		AddEnemy (enemy);
	}

	public virtual void OnEnemyExitRange (EnemyClass enemy) {
		RemoveEnemy (enemy);
	}

	/// <summary>
	/// Linear scan for the smallest distance; because the start value is 1,000,000, enemies farther
	/// than that are never chosen, and an empty or all-null list returns null.
	/// </summary>
	public virtual Transform GetClosestEnemy() {
		Transform closest = null;
		float closestDistance = 1000000f;
		for (int i = 0; i < enemiesInRange.Count; i++) {
			if (enemiesInRange[i] == null) {
				continue;
			}
			float distance = Vector3.Distance (enemiesInRange[i].transform.position, this.transform.position);
			if (closestDistance > distance) {
				closestDistance = distance;
				closest = enemiesInRange[i].transform;
			}
		}
		return closest;
	}

	/// <summary>
	/// Stores rate × Time.deltaTime each frame; e.g. 0.5 per second over a 0.02 s frame offers
	/// 0.01, and whatever StoreEnergy returns goes to the network.
	/// </summary>
	public virtual void ProduceEnergy() {
		if (energyGenerationRate > 0) {
			float energyUnstored = StoreEnergy ((float)(Time.deltaTime * energyGenerationRate));
			if (energyUnstored > 0) {
				gameController.AddEnergyToNetwork (energyUnstored, network);
			}
		}
	}

	/// <summary>
	/// Catches up generation for the time since timestamp; while upgrading, time counts from
	/// buildCompletedTime instead, and nothing is produced before the build completes.
	/// </summary>
	public virtual void ProduceEnergyFromTimestamp(DateTime timestamp) {
		if (!broken) {
			if (energyGenerationRate > 0) {
				float timeDeltaSeconds = (float)(DateTime.UtcNow - timestamp).TotalSeconds;

				if (!string.IsNullOrEmpty (upgradingTo)) {
					timeDeltaSeconds = (float)(DateTime.UtcNow - buildCompletedTime).TotalSeconds;
					if (timeDeltaSeconds <= 0) {
						return;
					}
				} 

				if(timeDeltaSeconds > 0) {

					float energyUnstored = StoreEnergy ((float)(timeDeltaSeconds * energyGenerationRate));
					if (energyUnstored > 0) {
						gameController.AddEnergyToNetwork (energyUnstored, network);
					}

				}
			}
		}
	}

	//returns unstoredEnergy if this structure can't store it all
	public virtual float StoreEnergy(float energy) {
		// A broken or capacity-less structure stores nothing and returns the full amount. Example:
		// capacity 50, storage 45, energy 10 gives 55, so storage is clamped to 50 and 5 is
		// returned.
		if (!broken && energyStorageCapacity > 0f) {
			if(!String.IsNullOrEmpty(upgradingTo)) {
				//structure is still being built, no energy being stored
				if((DateTime.UtcNow - buildCompletedTime).TotalSeconds < 0) {
					if(energyReadySpriteRend != null) {
						energyReadySpriteRend.transform.parent.gameObject.SetActive(false);
					}
					return energy;
				}
			}
			energyInStorage += energy;
			if (energyInStorage > energyStorageCapacity) {
				float result = energyInStorage - energyStorageCapacity;
				energyInStorage = energyStorageCapacity;
				if(energyReadySpriteRend != null) {
					// The ready indicator appears only outside simulation mode and for capacities
					// of at least 1.
					energyReadySpriteRend.transform.parent.gameObject.SetActive(!gameController.simulationMode && energyStorageCapacity >= 1);
				}
				return result;
			} else if (!gameController.simulationMode && energyInStorage > Utils.ENERGY_COLLECTION_THRESHOLD * energyStorageCapacity && energyStorageCapacity >= 1) {
				if(energyReadySpriteRend != null) {
					energyReadySpriteRend.transform.parent.gameObject.SetActive(true);
				}
			} else if (energyReadySpriteRend != null) {
				energyReadySpriteRend.transform.parent.gameObject.SetActive(false);
			}
			return 0;
		} else {
			if (energyReadySpriteRend != null) {
				energyReadySpriteRend.transform.parent.gameObject.SetActive(false);
			}
			return energy;
		}
	}

	// called by player tapping to collect energy
	public virtual float CollectEnergy() {
		// Moves stored energy into the global pool without exceeding purgo.energyStorage. Example:
		// limit 100, current 90, stored 20: 100 >= 110 fails, so 10 is collected and 10 stays
		// stored.
		float collectionEnergy = 0f;
		if (gameController.purgo.energyStorage >= gameController.energy + energyInStorage) {
			collectionEnergy = energyInStorage;
			gameController.AdjustEnergy (collectionEnergy);
			AudioManager.instance.PlayCollectEnergy ();
			energyInStorage = 0f;
		} else {
			collectionEnergy = gameController.purgo.energyStorage - gameController.energy;
			// When the pool is already full nothing moves, and delayClickInvoke is set before the
			// tooltip appears.
			if (collectionEnergy <= 0) {
				collectionEnergy = 0f;
				HandleTouch.instance.delayClickInvoke = true;
				gameController.uiController.LaunchToolTip ("Energy is already at max capacity!", 0, -170, 200, 100, 3f);
				AudioManager.instance.PlayCantDrop ();
			} else {
				gameController.AdjustEnergy (collectionEnergy);
				AudioManager.instance.PlayCollectEnergy ();
				energyInStorage -= collectionEnergy;
			}
		}

		// A cloud sync is scheduled only when some energy actually moved.
		if (collectionEnergy > 0f) {
			gameController.DelayCloudSyncGrid ();
		}
		return collectionEnergy;
	}

	public virtual void RemoveNullEnemies() {
		enemiesInRange.RemoveAll(enemy => enemy == null);
	}

	/// <summary>
	/// recalcMicroGrids is raised only when the list changes, but sprites and connection images are
	/// refreshed on every call.
	/// </summary>
	public virtual void MakeConnection(int objectID) {
		if (!connections.Contains (objectID)) {
		  connections.Add (objectID);
		  gameController.recalcMicroGrids = true;
		}
		SetImage ();
	}

	public virtual void RemoveConnection(int objectID) {
		if (connections.Contains (objectID)) {
			connections.Remove(objectID);
			gameController.recalcMicroGrids = true;
		}
		SetImage ();
	}

	/// <summary>
	/// Scales the range sprite to a width and height of twice range, matching the collider radius;
	/// e.g. range 3 with a sprite 2 units wide gives x scale 3. The sprite ends inactive until
	/// ShowMenu turns it on.
	/// </summary>
	public virtual void SetRange() {
		if (rangeSpriteRend != null) {
			rangeSpriteRend.gameObject.SetActive (true);
			if (range > 0) {
				if (rangeCollider != null) {
					rangeCollider.radius = range;
				}
				if (rangeSpriteRend.sprite != null) {
					Bounds bounds = rangeSpriteRend.sprite.bounds;
					rangeSpriteRend.transform.localScale = new Vector3 (range / bounds.size.x * 2f, 
						                                                    range / bounds.size.y * 2f, 
						                                                    1);
				}  else {
					Debug.LogWarning("can't find sprite");
				}
			}
			rangeSpriteRend.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// A broken structure shows only the broken sprite. An intact one takes sprites for
	/// structureType and structureLevel from SpriteSheetManager, with the outline on the turret
	/// renderer if present and on the base renderer otherwise.
	/// </summary>
	public virtual void SetImage() {
		if(broken) {
			brokenSpriteRend.gameObject.SetActive (true);
			baseSpriteOutlineRend.enabled = false;
			if (baseSpriteColorRend != null) {
				baseSpriteColorRend.enabled = false;
			}
			if (turretSpriteOutlineRend != null) {
				turretSpriteOutlineRend.enabled = false;
			}
			if (cim != null) {
				cim.HideImages();
			}
		} else {
			baseSpriteOutlineRend.enabled = true;
			if (baseSpriteColorRend != null) {
				baseSpriteColorRend.enabled = true;
				baseSpriteColorRend.sprite = SpriteSheetManager.instance.GetStructureSprite (structureType, structureLevel, false, 0);
			}
			if (turretSpriteOutlineRend != null) {
				turretSpriteOutlineRend.enabled = true;
				turretSpriteOutlineRend.sprite = SpriteSheetManager.instance.GetStructureSprite (structureType, structureLevel, true, 0);
				turretSpriteColorRend.sprite = SpriteSheetManager.instance.GetStructureSprite (structureType, structureLevel, false, 0);
			} else {
				baseSpriteOutlineRend.sprite = SpriteSheetManager.instance.GetStructureSprite (structureType, structureLevel, true, 0);
			}
			brokenSpriteRend.gameObject.SetActive(false);
			if (cim != null) {
				cim.SetImages();
			}
		}
	}

	public virtual Sprite GetBaseImageSprite() {
		return baseSpriteOutlineRend.sprite;
	}
		
	/// <summary>
	/// Assumes a turret renderer exists.
	/// </summary>
	public virtual Sprite GetTurretImageSprite() {
		return turretSpriteOutlineRend.sprite;
	}

	public virtual void SetSpriteColor(Color color) {
	}
		
	/// <summary>
	/// Hides each sprite renderer and the connection images; ShowStructure reverses each step.
	/// </summary>
	public virtual void HideStructure() {
		baseSpriteOutlineRend.enabled = false;
		if (baseSpriteColorRend != null) {
			baseSpriteColorRend.enabled = false;
		}
		if (turretSpriteOutlineRend != null) {
			turretSpriteOutlineRend.enabled = false;
		}
		if (turretSpriteColorRend != null) {
			turretSpriteColorRend.enabled = false;
		}
		if (cim != null) {
			cim.HideImages();
		}
		if (energyReadySpriteRend != null) {
			energyReadySpriteRend.enabled = false;
		}
	}

	public virtual void ShowStructure() {
		baseSpriteOutlineRend.enabled = true;
		if (baseSpriteColorRend != null) {
			baseSpriteColorRend.enabled = true;
		}
		if (turretSpriteOutlineRend != null) {
			turretSpriteOutlineRend.enabled = true;
		}
		if (turretSpriteColorRend != null) {
			turretSpriteColorRend.enabled = true;
		}
		if (cim != null) {
			cim.SetImages();
		}
		if (energyReadySpriteRend != null) {
			energyReadySpriteRend.enabled = true;
		}
	}

	/// <summary>
	/// Opens the structure menu, shows the range circle and destroys any PulseFlash components on
	/// the sprite renderers.
	/// </summary>
	public virtual void ShowMenu() {
		gameController.uiController.structureMenuManager.ShowMenu(this);
		if (rangeSpriteRend != null) {
			rangeSpriteRend.gameObject.SetActive (true);
		}
		if (baseSpriteOutlineRend != null) {
			Destroy (baseSpriteOutlineRend.GetComponent<PulseFlash> ());
		}
		if (baseSpriteColorRend != null) {
			Destroy (baseSpriteColorRend.GetComponent<PulseFlash> ());
		}
		if (turretSpriteOutlineRend != null) {
			Destroy (turretSpriteOutlineRend.GetComponent<PulseFlash> ());
		}
		if (turretSpriteColorRend != null) {
			Destroy (turretSpriteColorRend.GetComponent<PulseFlash> ());
		}
	}

	/// <summary>
	/// Also unsubscribes itself from HandleTouch's click event, so later clicks no longer call
	/// HideMenu.
	/// </summary>
	public virtual void HideMenu() {
		gameController.uiController.structureMenuManager.HideMenu();
		if (rangeSpriteRend != null) {
			rangeSpriteRend.gameObject.SetActive (false);
		}
		HandleTouch.instance.clickEvent.RemoveListener(HideMenu);
	}

	/// <summary>
	/// Notifies the GameController, then removes the simulationCollectPercentage share of stored
	/// energy; e.g. 40 stored with 0.25 leaves 30.
	/// </summary>
	public virtual void BreakStructure() {
		broken = true;
		gameController.StructureBroken(this);

		energyInStorage = energyInStorage - (energyInStorage * gameController.simulationCollectPercentage);

		SetImage ();
	}

	/// <summary>
	/// One tenth of the missing health; e.g. max 100 and current 40 cost 6.
	/// </summary>
	public void CalcRepairCost() {
		repairCost = (healthScript.maxHealth - healthScript.currentHealth) / 10f;
	}

	/// <summary>
	/// Needs strictly more energy than repairCost, so an exact balance cannot pay; the cost is
	/// whatever CalcRepairCost last computed.
	/// </summary>
	public virtual void RepairStructure() {
		if (gameController.energy > repairCost) {
			gameController.AdjustEnergy (-repairCost);
			healthScript.HealFull ();
			broken = false;
			SetImage ();
		}
	}

	/// <summary>
	/// The structure is lifted to y = 3 and tagged by DestroySelf before the structure dictionary
	/// is cleared and rebuilt, since Unity's Destroy only takes effect after the current frame.
	/// </summary>
	public virtual void RecycleStructure(float amount) {
		gameController.uiController.structureInfoPanelManager.gameObject.SetActive (false);
		gameObject.transform.position = new Vector3 (gameObject.transform.position.x, 
			3f, gameObject.transform.position.z);
		DestroySelf ();
		gameController.AdjustEnergy(amount);
		gameController.structureDictionary.Clear ();
		gameController.GetAllStructures ();
		gameController.recalcMicroGrids = true;
		gameController.DelayCloudSyncAll ();
		gameController.RecalculateCleanAirStar ();
		gameController.DelaySetEnergyStar ();
		gameController.purgo.ClearBuilderBot (this);
		gameController.mobileAnalyticsManager.EventStructureRecycled (structureType, structureLevel);
	}

	public virtual void ShowStructureInfo() {
		showInfo = false;
		HideMenu ();
		AudioManager.instance.PlayBuildButtonPress ();
		gameController.uiController.structureInfoPanelManager.ShowStructureInfo(structureType, this);
		if (gameController.structureInfoShownEvent != null) {
			gameController.structureInfoShownEvent.Invoke (gameObject.GetInstanceID ());
		}
	}

	/// <summary>
	/// Completion is buildTime minutes from now in UTC. ContinueUpgradeTo must run before
	/// SendUpgradeNotification, which reads the delay from buildCompletedTime.
	/// </summary>
	public void InitUpgradeTo(StructureUpgrade su, int botIndex) {
		DateTime timeCompletion = DateTime.UtcNow.AddMinutes (su.buildTime);
		gameController.purgo.builderBots[botIndex].SetBuilderBot(gameController.map.level, su.type, su.level, 
			                                                                  timeCompletion);
		ContinueUpgradeTo (su, timeCompletion, botIndex);
		SendUpgradeNotification ();
		gameController.mobileAnalyticsManager.EventStructureUpgraded (structureType, structureLevel);
		if (gameController.buildStartedEvent != null) {
			gameController.buildStartedEvent.Invoke (gameObject.GetInstanceID ());
		}
	}

	/// <summary>
	/// Also resumes an upgrade from a stored completion time. SetLevelTo applies the new stats
	/// immediately, while upgradingTo keeps Update on the construction path until completion.
	/// </summary>
	public void ContinueUpgradeTo(StructureUpgrade su, DateTime timeCompleted, int botIndex) {
		upgradingTo = su.level;
		upgradingBot = botIndex;
		buildCompletedTime = timeCompleted;
		// The building group is parented to the canvas rather than this object, so DestroySelf and
		// UpgradeTo destroy it explicitly.
		buildingGroup = Instantiate (gameController.uiController.buildingGroupPrefab, new Vector2 (transform.position.x, 
			 transform.position.z), Quaternion.identity);
		buildingGroup.transform.SetParent(gameController.canvas.transform, false);
		buildingGroup.GetComponent<BuildingGroup> ().InitBuildGroup (buildCompletedTime, su.buildTime);
		buildingGroup.SetActive (true);

		SetLevelTo (su);
		gameController.DelaySetEnergyStar();
	}

	/// <summary>
	/// Places the building group at the structure's screen position and returns BuildingGroup's
	/// result, which UnderConstructionUpdate treats as completion; buildingGroup must already
	/// exist.
	/// </summary>
	public bool RefreshBuildingGroup() {
		float offset = Camera.main.orthographicSize / 2f;
		Vector2 prefabSizeDelta = gameController.uiController.buildingGroupPrefab.GetComponent<RectTransform>().sizeDelta;
		buildingGroup.transform.position = Camera.main.WorldToScreenPoint(
			new Vector3(transform.position.x, 
				transform.position.y,
				transform.position.z));
		return buildingGroup.GetComponent<BuildingGroup> ().RefreshBuildingGroup (prefabSizeDelta, offset, !gameController.simulationMode);
	}

	/// <summary>
	/// The dictionary key is structureType followed directly by level, with no separator; the
	/// pending notification is cancelled and the building group destroyed.
	/// </summary>
	public void UpgradeTo(string level) {
		if (!gameController.simulationMode) {
			AudioManager.instance.PlayStructureComplete ();
		}
		gameController.purgo.ClearBuilderBot (this);
		UpgradeTo(gameController.structureUpgradeManger.dictionary[structureType + level]);
		if (upgradeNotificationID != null) {
			gameController.notificationManager.CancelNotification (upgradeNotificationID);
		}
		Destroy (buildingGroup);
		if (gameController.buildCompleteEvent != null) {
			gameController.buildCompleteEvent.Invoke (gameObject.GetInstanceID ());
		}
		gameController.RecalculateCleanAirStar ();
	}

	/// <summary>
	/// A null upgrade leaves upgradingTo set, so Update stays on the construction path.
	/// </summary>
	public virtual void UpgradeTo(StructureUpgrade su) {
		if (su != null) {
			SetLevelTo(su);
			upgradingTo = null;
		}
	}
		
	/// <summary>
	/// Copies every stat from the upgrade record, recomputes the energy rate from the map ratings
	/// and redraws the sprites for the new level.
	/// </summary>
	public virtual void SetLevelTo(StructureUpgrade su) {
		fireRate = su.rechargeTime;
		structureType = su.type;
		structureLevel = su.level;
		buildTime = su.buildTime;
		attackPower = su.attack;
		DetermineEnergyGenerationRate (su.generates, su.energyType);
		energyStorageCapacity = su.capacity;
		healthScript.maxHealth = su.health;
		healthScript.explosionDamage = su.explodeAmount;
		range = su.range;
		caps = su.caps;
		SetImage();
	}

	/// <summary>
	/// The notification is scheduled for the whole seconds left until buildCompletedTime.
	/// </summary>
	public void SendUpgradeNotification() {
		long timeLeft = (long)(buildCompletedTime - DateTime.UtcNow).TotalSeconds;
		upgradeNotificationID = gameController.notificationManager.SendNotification (
			Utils.NormalizeCamelCase(structureType).ToUpper() + " level " + structureLevel + " construction complete!", 
			timeLeft, VoxelBusters.NativePlugins.eNotificationRepeatInterval.NONE);
	}

	/// <summary>
	/// The health bar and building group live outside this object and are destroyed explicitly; the
	/// tag marks the object while Destroy is pending.
	/// </summary>
	public void DestroySelf() {
		gameObject.tag = "To Be Destroyed";
		if (healthScript.HealthbarPrefab != null) {
			Destroy (healthScript.HealthbarPrefab.gameObject);
		}
		if (buildingGroup != null) {
			Destroy (buildingGroup);
		}
		Destroy (gameObject);
	}

	/// <summary>
	/// Converts a per-day amount to per second and scales it by the mean rating of each resource
	/// named in energyType. Example: 86400 per day with solar and wind at 0.8 and 0.6 gives 1 × 0.7
	/// = 0.7 per second.
	/// </summary>
	public void DetermineEnergyGenerationRate(int energyPerDay, string energyType) {
		energyGenerationRate = 0;
		if (energyPerDay > 0 && !String.IsNullOrEmpty(energyType)) {
			energyGenerationRate = energyPerDay / 86400d;
			float adjustmentFactor = 0;
			int energyTypeCount = 0;
			if (energyType.Contains ("solar")) {
				adjustmentFactor += gameController.map.solarRating;
				energyTypeCount++;
			}
			if (energyType.Contains ("wind")) {
				adjustmentFactor += gameController.map.windRating;
				energyTypeCount++;
			}
			if (energyType.Contains ("bio")) {
				adjustmentFactor += gameController.map.biomassRating;
				energyTypeCount++;
			}
			if (energyType.Contains ("geo")) {
				adjustmentFactor += gameController.map.geoRating;
				energyTypeCount++;
			}
			// If no known resource name matches, the unadjusted per-second rate is kept.
			if (energyTypeCount > 0) {
				energyGenerationRate *= adjustmentFactor/ energyTypeCount;
			}
		}
	}

	/// <summary>
	/// Shows the amount as a marker at the structure's screen position, offset 0.75 along z, under
	/// the UI controller.
	/// </summary>
	protected void LaunchPickupMarker(int amount) {
		RectTransform t = Instantiate (amountMarkerPrefab, Camera.main.WorldToScreenPoint (
			new Vector3 (transform.position.x, 
				transform.position.y,
				transform.position.z + 0.75f)),
			amountMarkerPrefab.localRotation);
		t.SetParent (gameController.uiController.transform);
		t.localScale = new Vector3 (1.75f, 1.75f, 1f);
		t.GetComponent<Text> ().text = amount.ToString ("F0");
	}

	protected void LaunchPickupFountain(float amount) {
		// Bursts are amount / ENERGY_PER_COLLECTION_ICONS rounded up and clamped to 1..100, while
		// maxParticles uses the same ratio without the clamp; the fountain is destroyed after 4
		// seconds.
		short numFountainBursts = (short)Mathf.Clamp (Mathf.CeilToInt (amount / Utils.ENERGY_PER_COLLECTION_ICONS),1, 100);
		GameObject go = Instantiate (collectionFountainPrefab, 
			new Vector3 (transform.position.x, transform.position.y + 0.5f, transform.position.z), collectionFountainPrefab.transform.rotation);
		ParticleSystem ps = go.GetComponent<ParticleSystem> ();
		ps.maxParticles = Mathf.CeilToInt (amount / Utils.ENERGY_PER_COLLECTION_ICONS);
		ps.emission.SetBursts(new ParticleSystem.Burst[]{ new ParticleSystem.Burst(0.0f, numFountainBursts)});
		Destroy (go, 4f);
	}
}
