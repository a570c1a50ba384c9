/*
 * Holds the player's resources (energy, credits, sparqs, caps) and the placed structures, groups
 * connected structures into numbered microgrids, and spreads each grid's produced energy across
 * its storage structures. Update acts on two flags: recalcMicroGrids rebuilds every grid by
 * walking structure connections, and produceEnergyFromTimestamp applies production since the
 * loaded grid's timestamp once LoadGrid has created the structures. Building, upgrading and buying
 * go through methods that either spend energy and a free builder bot at once or open a sparq
 * confirmation dialog whose callback finishes the action. Simulation mode clears the player's
 * grid, loads another player's grid, and counts destruction, energy and credits as its structures
 * break; EndSimulation reloads the player's own grid. Resource changes schedule debounced cloud
 * syncs through Invoke by method name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Amazon.CognitoSync.SyncManager;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController: MonoBehaviour{
	/// <summary>
	/// Looked up by type string in GetStructurePrefabFromString; a type not matching one of these
	/// eight gives null.
	/// </summary>
	[AlertIfNull]
	public GameObject solarFieldStruct, solarTurretStruct, connectorStruct, batteryStruct, bambooFieldStruct, cspTowerStruct, windTurbineStruct, geothermalFieldStruct;
	/// <summary>
	/// Set only by SwitchEnemyToSpawn and read by SpawnEnemy, so a type must be chosen before the
	/// first spawn.
	/// </summary>
	private GameObject enemyTypeToSpawn;
	[AlertIfNull]
	public GameObject sparqInstancePrefab, enemiesUsedPrefab;
	[AlertIfNull]
	public Canvas canvas;
	[AlertIfNull]
	public GameObject buildUI, simulateUI;
	[AlertIfNull]
	public UIController uiController;
	[AlertIfNull]
	public Text infoText;

	/// <summary>
	/// Each event is replaced by a new instance in Start, so listeners must be added after Start
	/// has run or they are lost.
	/// </summary>
	[HideInInspector]
	public UnityIntEvent collectEnergyEvent;

	[HideInInspector]
	public UnityIntEvent buildStartedEvent;

	[HideInInspector]
	public UnityIntEvent buildCompleteEvent;

	[HideInInspector]
	public UnityIntEvent structureInfoShownEvent;

	/// <summary>
	/// Invoked with 0 by ResetNetworks when a rebuild produces exactly one microgrid.
	/// </summary>
	[HideInInspector]
	public UnityIntEvent singleMicroGridEvent;

	[HideInInspector]
	public UnityIntEvent troopDroppedEvent;

	[HideInInspector]
	public UnityIntEvent troopLoadedEvent;

	[HideInInspector]
	public UnityIntEvent endSimulationEvent;

	[HideInInspector]
	public UnityIntEvent simulationCompleteEvent;

	[HideInInspector]
	public UnityIntEvent simulationStartedEvent;

	/// <summary>
	/// Next grid number to hand out during ResetNetworks; after a rebuild it equals grid count plus
	/// one, so 2 means a single grid.
	/// </summary>
	public int microGrid;

	[AlertIfNull]
	public MapClass map;

	public int sparqs;

	/// <summary>
	/// UTC time of the last pause, compared on resume to decide whether to reload the scene.
	/// </summary>
	private DateTime lastPaused;

	/// <summary>
	/// recalcMicroGrids starts true so the first Update builds the grids; LoadGrid sets
	/// produceEnergyFromTimestamp.
	/// </summary>
	public bool recalcMicroGrids = true, produceEnergyFromTimestamp;

	/// <summary>
	/// Makes OnApplicationPause ignore the first unpause call, which Unity also sends at startup.
	/// </summary>
	private bool firstLoad = true;

	/// <summary>
	/// AdjustEnergy caps this at purgo.energyStorage whenever a change would push it higher.
	/// </summary>
	public float energy;

	/// <summary>
	/// Timestamp of the loaded grid; DateTime.MinValue means none yet, which holds back the offline
	/// production in Update.
	/// </summary>
	public DateTime awsGridTimestamp;

	/// <summary>
	/// When this is empty SetupSimulation asks the lambda service for candidate grids instead of
	/// loading the next one.
	/// </summary>
	public List<string> potentialSimulationGridIds = new List<string>();

	public int credits;

	public int caps;

	public float repairAllCost;

	private const float STRUCTURE_Y_POSITION = 0.25f;

	/// <summary>
	/// Keyed by GetInstanceID; GetAllStructures adds or overwrites entries and only
	/// ClearAllStructures empties it.
	/// </summary>
	public Dictionary<int, GameObject> structureDictionary;

	/// <summary>
	/// Working copy used by ResetNetworks; a structure is removed from it once it has been given a
	/// grid number.
	/// </summary>
	private Dictionary<int, GameObject> structuresNotTraversed;

	/// <summary>
	/// Snapshot from the last tag search; entries may be destroyed objects, which is why several
	/// loops test for null.
	/// </summary>
	public GameObject[] allStructures;

	/// <summary>
	/// Keyed 1..n with no gaps after ResetNetworks, which UpdateEnergy depends on when it walks
	/// keys 1 to Count.
	/// </summary>
	public Dictionary<int, MicroGrid> microGrids;

	public Dictionary<int, MicroGrid> newMicroGrids;

	[ReadOnlyAttribute]
	public string lastSimulationId = string.Empty;
	public List<GameObject> sparqInstances = new List<GameObject> ();
	public PurgoClass purgo;

	public StructureUpgradeManager structureUpgradeManger;

	public Vector3 spawnValues;

	public int structureCount;

	[ReadOnlyAttribute]
	public float energyCollected, energyAvailable;

	[ReadOnlyAttribute]
	public int creditsEarned;

	[ReadOnlyAttribute]
	public float simulationCollectPercentage;

	/// <summary>
	/// Share of gridDestroyedPercent added per broken structure, set in BeginSimulation.
	/// </summary>
	private float percentDestroyedPerStructure;

	[ReadOnlyAttribute]
	public float gridDestroyedPercent;

	public bool simulationMode, simulationUnderway;

	[ReadOnlyAttribute]
	public string enemyLoadFinishedNotificationID;
	/// <summary>
	/// Filled in Start from inspectorEnemyDictionaryPrefabs, keyed by each prefab's
	/// EnemyClass.type.
	/// </summary>
	public Dictionary<string, GameObject> enemyPrefabDictionary = new Dictionary<string, GameObject>();

	public Dictionary<string, EnemiesUsedDTO> enemiesUsedDictionary = new Dictionary<string, EnemiesUsedDTO>();

	public EnemyOptionManager enemyOptionManager;

	public List<GameObject> inspectorEnemyDictionaryPrefabs;

	public List<DestroyByContact> simProjectiles = new List<DestroyByContact>();

	[AlertIfNull]
	public CloudServicesManager cloudServices;

	[AlertIfNull]
	public AWSMobileAnalytics mobileAnalyticsManager;

	[AlertIfNull]
	public AWSSNSManager snsManager;

	[AlertIfNull]
	public NotificationManager notificationManager;

	[AlertIfNull]
	public UnityAdsManager unityAdsManager;
	/// <summary>
	/// Starting at 20, the first UpdateEnergy distribution happens on its 12th call and every 31st
	/// call after that.
	/// </summary>
	private int energyUpdateCount = 20;

	/// <summary>
	/// Scratch values for UpdateEnergy, reset at the start of each distribution.
	/// </summary>
	private float newEnergy, storagesCount, energyForStorage, excessFromLastStore;

	private int n;

	/// <summary>
	/// Done in Awake so the bar is hidden before any Start runs.
	/// </summary>
	void Awake(){
		AndroidConfig.navigationBarState = AndroidConfig.States.Hidden;
	}

	// Use this for initialization
	void Start(){
		infoText.text = "First load | ";
		// Start runs before the first Update, so microGrids exists when the initial
		// recalcMicroGrids request is handled.
		structureDictionary = new Dictionary<int, GameObject> ();
		microGrids = new Dictionary<int, MicroGrid> ();
		structureUpgradeManger = new StructureUpgradeManager ();

		foreach(var prefab in inspectorEnemyDictionaryPrefabs){
			// Add throws if two prefabs share an EnemyClass.type.
			enemyPrefabDictionary.Add(prefab.GetComponent<EnemyClass>().type, prefab);
		}

		// After the copy the dictionary is the only lookup for enemy prefabs.
		inspectorEnemyDictionaryPrefabs.Clear ();

		collectEnergyEvent = new UnityIntEvent ();

		buildStartedEvent = new UnityIntEvent ();

		buildCompleteEvent = new UnityIntEvent ();

		structureInfoShownEvent = new UnityIntEvent ();

		singleMicroGridEvent = new UnityIntEvent ();

		troopDroppedEvent = new UnityIntEvent ();

		troopLoadedEvent = new UnityIntEvent ();

		endSimulationEvent = new UnityIntEvent ();

		simulationStartedEvent = new UnityIntEvent ();

		simulationCompleteEvent = new UnityIntEvent ();	

	}

	// Update is called once per frame
	void Update(){
		if(recalcMicroGrids){
			// Clearing the flag before the rebuild means a new request raised later gets its own
			// rebuild on a later frame.
			recalcMicroGrids = false;
			ResetNetworks ();
		}
		// Runs once per loaded grid: only after LoadGrid has stored a real timestamp and the grids
		// dictionary exists.
		if(produceEnergyFromTimestamp && awsGridTimestamp != DateTime.MinValue && microGrids != null){
			produceEnergyFromTimestamp = false;
			ProduceEnergyFromTimestamp();
			// Forcing the counter above 30 makes the next UpdateEnergy distribute the offline
			// energy now instead of up to 31 frames later.
			energyUpdateCount = 31; //Add energy now from timestamp
			UpdateEnergy();
			// In simulation the collect percentage must be set before CalcEnergyAvailable, which
			// multiplies by it.
			if(simulationMode){
				CalculateSimulationCollectPercentage();
				CalcEnergyAvailable();
			}
			else{
				uiController.tutorialManager.CheckForAdditionalTutorials();
			}
		}
		// Energy is only distributed frame by frame outside simulation; a simulated grid gets just
		// the one timestamp pass above.
		if(simulationMode){
		}
		else{
			if(microGrids != null){
				UpdateEnergy ();
			}
		}
	}

	private void OnApplicationPause(bool gamePaused){
		if(gamePaused){
			lastPaused = DateTime.UtcNow;
		}
		else{
			if(firstLoad){
				firstLoad = false;
			}
			else{
				// After more than 90 seconds in the background the scene reloads from scratch,
				// unless the simulation-complete panel is open, whose results would be lost by a
				// reload.
				if((DateTime.UtcNow - lastPaused).TotalSeconds > 90){
					if(uiController.endSimulationManager.gameObject.activeSelf){
						this.eWarn("Simulation complete panel was shown so don't refresh");
						infoText.text += " Simulation complete panel was shown so don't refresh";
					}
					else
					{
						infoText.text += "**Refreshing";
						SceneManager.LoadScene("main");
					}
				}
			}
		}
	}

	public void QuitApplication(){
		Application.Quit ();
	}

	//Adds energy to the given network
	public void AddEnergyToNetwork(float newEnergy, int network){
		// Energy waits here until the next UpdateEnergy distribution; a network number that is not
		// a current grid key throws.
		microGrids [network].newEnergy += newEnergy;
	}

	/// <summary>
	/// Every 31st call, each grid's pending energy is split evenly among its storages, and the
	/// value StoreEnergy returns is added to the next storage's share. Example: 90 energy and 3
	/// storages gives 30 each; if the first returns 10, the second is offered 40. What the last
	/// storage returns is dropped. A grid with no storages makes no StoreEnergy call and its
	/// pending energy is cleared.
	/// </summary>
	void UpdateEnergy(){
		if(energyUpdateCount > 30){
			energyUpdateCount = 0;
			newEnergy = 0f;
			storagesCount = 0f;
			energyForStorage = 0f;
			excessFromLastStore = 0;

			for(n = 1; n <= microGrids.Count; n++) {
				newEnergy = microGrids [n].newEnergy;
				storagesCount = 0f;
				energyForStorage = 0f;
				storagesCount = microGrids [n].energyStorages.Count;

				//Get the amount of energy each storage should grab.
				energyForStorage = newEnergy / (storagesCount);
				foreach(KeyValuePair<int, StructureClass> kvp in microGrids [n].energyStorages) {
					excessFromLastStore = kvp.Value.StoreEnergy (energyForStorage + excessFromLastStore);
				}
				newEnergy = 0;
				excessFromLastStore = 0;
				microGrids [n].newEnergy = 0;
			}
		}
		energyUpdateCount++;
	}

	//Takes all structures in tag "Structure", and puts them into structureDictionary
	public void GetAllStructures(){
		allStructures = GameObject.FindGameObjectsWithTag ("Structure");
		foreach(GameObject structure in allStructures){
			structureDictionary [structure.GetInstanceID ()] = structure;
		}
		structureCount = allStructures.Length;
	}

	/// <summary>
	/// Rebuilds every grid: each pass of the loop opens grid number microGrid and traverses from
	/// one untraversed structure, which removes every structure reachable through connections, so
	/// one grid is made per connected group. Grid numbers left over from a larger earlier count are
	/// then removed; for example, 4 old grids rebuilt into 2 leave microGrid at 3, so keys 3 and 4
	/// are deleted.
	/// </summary>
	private void ResetNetworks(){
		float microStart = Time.realtimeSinceStartup * 1000;
		int oldGridCount = microGrids.Count;
		ClearAllNetworks ();

		while(structuresNotTraversed.Count > 0){
			// A fresh MicroGrid replaces any earlier one under this number, so its storage list
			// starts empty.
			microGrids [microGrid] = new MicroGrid (microGrid);
			// The loop only picks one key; the break is required because TraverseNetwork removes
			// entries, and advancing the enumerator after that would throw.
			foreach(KeyValuePair<int, GameObject> structure in structuresNotTraversed){
				TraverseNetwork (structure.Key, microGrid);
				break;
			}
			microGrid++;
		}

		//Remove old microgrids
		for(int i = microGrid; i <= oldGridCount; i++){
			microGrids.Remove (i);
		}

		//If there is only one microgrid on the screen, then all structures
		//are interconnected
		if(singleMicroGridEvent != null && microGrid == 2){
			singleMicroGridEvent.Invoke (0);
		}
		else{

		}

		//Show number of microgrids on the screen
		uiController.networkCountText.text = (microGrid - 1).ToString ();

		uiController.mapUIManager.SetNetworkStar(map.CheckGoalsConnected());

	}

	/// <summary>
	/// Resets numbering to 1, copies structureDictionary so traversal can remove entries without
	/// touching the original, and sets each live structure's network to 0.
	/// </summary>
	private void ClearAllNetworks(){

		microGrid = 1;
		structuresNotTraversed = new Dictionary<int, GameObject> (structureDictionary);
		foreach(GameObject structure in allStructures){
			//check for destroyed objects 
			if(structure != null){
				StructureClass sc = structure.GetComponent<StructureClass>(); 
				sc.network = 0;
			}
		}
	}

	/// <summary>
	/// Recursive depth-first walk: presence in structuresNotTraversed marks a structure as
	/// unvisited, so cycles in the connections end, and connection IDs that are not keys in the
	/// dictionary are skipped.
	/// </summary>
	private void TraverseNetwork(int objectId, int network){
		if(structuresNotTraversed.ContainsKey (objectId)){
			// GetComponentInParent also searches the object itself before its parents.
			StructureClass sc = (StructureClass)structureDictionary [objectId].GetComponentInParent (typeof(StructureClass));
			sc.network = network;
			structuresNotTraversed.Remove (objectId);

			//If structure can store energy add it to list
			if(sc.energyStorageCapacity > 0){
				microGrids [network].energyStorages[objectId] = sc;
			}

			foreach(int connection in sc.connections){

				TraverseNetwork (connection, network);
			}
		}
	}

	/// <summary>
	/// Axis-aligned overlap on the ground plane, treating localScale x and z as full widths centred
	/// on the position. The comparisons are strict, so touching edges do not count: a at x 0 with
	/// width 2 spans -1..1, b at x 2 with width 2 spans 1..3, and 1 &gt; 1 is false.
	/// </summary>
	public bool Collides(GameObject a, GameObject b){
		//If horizontal distance between the centers of both objects is less than the non overlapping width, then objects overlap
		//And if its in the area where values overlap, then return true
		return(a.transform.position.x - a.transform.localScale.x / 2) < (b.transform.position.x + b.transform.localScale.x / 2) &&	//right x less than left x2
			(a.transform.position.x + a.transform.localScale.x / 2) > (b.transform.position.x - b.transform.localScale.x / 2) &&		//left x greater than right x2

			(a.transform.position.z - a.transform.localScale.z / 2) < (b.transform.position.z + b.transform.localScale.z / 2) &&	//top z less than bottom z2
			(a.transform.position.z + a.transform.localScale.z / 2) > (b.transform.position.z - b.transform.localScale.z / 2);  //bottom z greater than top z2

	}

	/// <summary>
	/// Converts the touch to world space and tests it against the object's footprint, taking depth
	/// along z from localScale.y rather than localScale.z.
	/// </summary>
	public bool TouchInObject2D(Touch touch, GameObject go){
		Vector3 worldPoint = Camera.main.ScreenToWorldPoint(touch.position);
		return(((go.transform.position.x - go.transform.localScale.x / 2) < worldPoint.x)) &&
			((go.transform.position.x + go.transform.localScale.x / 2) > worldPoint.x) &&
			(go.transform.position.z - go.transform.localScale.y / 2) < worldPoint.z &&
			(go.transform.position.z + go.transform.localScale.y / 2) > worldPoint.z;
	}

	//Checks if structure is inside area
	public bool StructureInSection(GameObject mapSection, GameObject structure){

		Vector3 sectionPos = mapSection.transform.position;
		Vector3 sectionSize = mapSection.transform.localScale;

		Vector3 structurePos = structure.transform.position;

		//if everything is in the section plus 5 percent, then return true
		Vector3 structureSize = Vector3.Scale (structure.transform.localScale, new Vector3 (.95f, .95f, .95f));

		return((sectionPos.x - sectionSize.x / 2 <= structurePos.x - structureSize.x / 2) &&
			(sectionPos.x + sectionSize.x / 2 >= structurePos.x + structureSize.x / 2) &&
			(sectionPos.z - sectionSize.y / 2 <= structurePos.z - structureSize.z / 2) &&
			(sectionPos.z + sectionSize.y / 2 >= structurePos.z + structureSize.z / 2));
	}

	//Creates a structure, and then adds it to the gameobject simpleList
	public GameObject CreateStructure(GameObject structureType, Vector3 position, int botIndex){
		GameObject newStructure = Instantiate(structureType, position, Quaternion.identity);
		StructureClass sc = newStructure.GetComponent<StructureClass> ();
		sc.InitUpgradeTo (structureUpgradeManger.dictionary [sc.structureType + "1"], botIndex);
		sc.healthScript.HealFull ();
		if(buildStartedEvent != null){
			buildStartedEvent.Invoke (sc.gameObject.GetInstanceID ());
		}

		GetAllStructures ();
		recalcMicroGrids = true;
		RecalculateCleanAirStar ();

		return(newStructure);
	}

	//Creates a structure, and then adds it to the gameobject simpleList
	public void CreateStructureFromDTO(StructureDynamoDTO structureDto){
		GameObject structurePrefab = GetStructurePrefabFromString (structureDto.type);
		if(structurePrefab == null){
			this.eError ("Could not find structure prefab");
			return;
		}
		GameObject newStructure = Instantiate(structurePrefab, new Vector3(structureDto.x_position, Utils.STRUCTURE_Y_POSITION, structureDto.z_position), Quaternion.identity);
		StructureClass sc = newStructure.GetComponent<StructureClass> ();
		sc.energyInStorage = structureDto.energy_in_storage;
		var levelStructureUpgrade = structureUpgradeManger.dictionary [structureDto.type + structureDto.level];
		sc.SetLevelTo(levelStructureUpgrade);
		if(!string.IsNullOrEmpty(structureDto.upgradingTo) && structureDto.upgradingTo != null){
			var upgradeTo = structureUpgradeManger.dictionary [structureDto.type + structureDto.upgradingTo];
			sc.upgradingTo = structureDto.upgradingTo;
			sc.upgradeNotificationID = structureDto.upgradeNotificationID;
			sc.upgradingBot = structureDto.upgradingBot;
			sc.ContinueUpgradeTo(upgradeTo, structureDto.buildCompletedTime.ToUniversalTime(), structureDto.upgradingBot);
		}
		HealthScript healthScript = sc.GetComponent<HealthScript> ();
		healthScript.HealFull ();
		GetAllStructures ();
		recalcMicroGrids = true;
	}

	//Returns the structure prefab for the given structure type
	public GameObject GetStructurePrefabFromString(string structureType){
		switch(structureType){
		case "solarField":
			return(solarFieldStruct);
		case "solarTurret":
			return(solarTurretStruct);
		case "battery":
			return(batteryStruct);
		case "connector":
			return(connectorStruct);
		case "bambooField":
			return(bambooFieldStruct);
		case "cspTower":
			return(cspTowerStruct);
		case "windTurbine":
			return(windTurbineStruct);
		case "geothermalField":
			return(geothermalFieldStruct);
		default:
			return(null);
		}
	}

	//Runs through simpleList and checks for overlapping
	public bool IsOverlappingExisting(GameObject newStruct){
		foreach(GameObject structure in allStructures){
			if(Collides(structure, newStruct)){
				StructureClass sc = structure.GetComponent<StructureClass> ();
				if(sc.baseSpriteOutlineRend.enabled){
					infoText.text = "Overlapping Object";
					return(true);
				}
			}
		}
		return(false);
	}

	/// <summary>
	/// The structure must fit inside one build area; a placement spanning two areas fails.
	/// </summary>
	public bool IsInBuildArea(GameObject newStruct){
		foreach (MapSectionClass buildArea in map.buildAreas) {
			if (StructureInSection (buildArea.gameObject, newStruct)) {
				return(true);
			}
		}
		infoText.text = "Not in a build area, build area count:" + map.buildAreas.Count.ToString ();
		return false;
	}
		
	/// <summary>
	/// Each structure destroys itself, then the dictionary is emptied and rebuilt from a fresh tag
	/// search, and the grids are flagged for rebuild.
	/// </summary>
	public void ClearAllStructures(){
		foreach(GameObject structure in allStructures){
			if(structure != null){
				structure.GetComponent<StructureClass> ().DestroySelf ();
			}
		}
		structureDictionary.Clear ();
		GetAllStructures ();
		recalcMicroGrids = true;
	}

	private void ClearAllProjectiles(){
		foreach(DestroyByContact projectile in simProjectiles){
			if(projectile != null){
				// Only explosions whose name contains "(Clone)", the name Unity gives instantiated
				// copies, are destroyed, so a referenced prefab is left alone.
				if(projectile.explosion != null && projectile.explosion.gameObject.name.Contains("(Clone)")){
					Destroy (projectile.explosion);
				}
				Destroy (projectile.gameObject);
			}
		}
		// Tag sweeps also remove projectiles that were never added to simProjectiles.
		GameObject[] projectiles = GameObject.FindGameObjectsWithTag ("Projectile");
		foreach(GameObject projectile in projectiles){
			Destroy (projectile);
		}
		GameObject[] enemyProjectiles = GameObject.FindGameObjectsWithTag ("Enemy Projectile");
		foreach (GameObject enemyProjectile in enemyProjectiles) {
			Destroy (enemyProjectile);
		}
	}

	public void ClearAllEnemies(){
		GameObject[] enemyList = GameObject.FindGameObjectsWithTag ("Enemy");
		foreach(GameObject enemy in enemyList){
			enemy.GetComponent<EnemyClass> ().DestroySelf ();
		}
	}

	public void ClearAllSparqInstances(){
		foreach(GameObject sparqInstance in sparqInstances){
			Destroy (sparqInstance);
		}
		// A new list replaces the old one, so destroyed instances are not kept.
		sparqInstances = new List<GameObject>();
	}

	public void CloudSyncAll(bool active){
		cloudServices.CloudSyncAll (active);
	}

	public void CloudSyncAll(){
		cloudServices.CloudSyncAll (true);
	}

	public void CloudSyncPlayerInfo(){
		cloudServices.CloudSyncPlayerInfo (true);
	}

	public void CloudSyncGrid(){
		cloudServices.CloudSyncGrid (true);
	}

	/// <summary>
	/// Debounce: each call cancels the pending sync and schedules a new one, so a burst of changes
	/// syncs once, 3 seconds after the last call.
	/// </summary>
	public void DelayCloudSyncAll(){
		CancelInvoke ("CloudSyncAll");
		Invoke ("CloudSyncAll", 3f);
	}

	public void DelayCloudSyncPlayerInfo(){
		CancelInvoke ("CloudSyncPlayerInfo");
		Invoke ("CloudSyncPlayerInfo", 3f);
	}

	public void DelayCloudSyncGrid(){
		CancelInvoke ("CloudSyncGrid");
		Invoke ("CloudSyncGrid", 3f);
	}

	public void ClearCloudSyncAllDelay(){
		CancelInvoke ("CloudSyncAll");
	}

	public void ClearCloudSyncPlayerInfoDelay(){
		CancelInvoke ("CloudSyncPlayerInfo");
	}

	public void ClearCloudSyncGridDelay(){
		CancelInvoke ("CloudSyncGrid");
	}

	/// <summary>
	/// Switches to simulation: hides the player's grid, map and sparqs, swaps to the simulate UI,
	/// then either fetches candidate grids or loads the next candidate. If fetching fails, the
	/// simulation-complete dialog and a tooltip are shown.
	/// </summary>
	public void SetupSimulation(){
		simulationMode = true;
		simProjectiles = new List<DestroyByContact> ();
		HandleTouch.instance.ZoomToPosition (new Vector3 (-1f, 0f, STRUCTURE_Y_POSITION), 7f);
		LoadingPanelManager.instance.Show ("Loading...");
		uiController.simulateUIManager.clockManager.HideClock ();
		ClearAllStructures ();
		map.HideMap ();
		SetSparqVisibility (false);
		buildUI.SetActive (false);
		simulateUI.SetActive (true);
		if(potentialSimulationGridIds.Count < 1){
			cloudServices.lambdaServices.GetPotentialSimulationGrids(uiController.programSimulationManager.mapDropdown.captionText.text, true, 0, 
				() =>{
					return;
				},
				() => {
					uiController.ShowSimulationCompleteDialog();
					uiController.LaunchToolTip("Hmmm...we weren't able to generate a grid to simulate against. Try again later!", 0, 0, 200, 100, -1);
					return;
				}
			);
		}
		else{
			cloudServices.LoadNextSimGrid ();
		}
	}

	/// <summary>
	/// A grid of 8 structures gives 12.5 percent per broken structure; an empty grid uses 100 and
	/// reports an analytics error.
	/// </summary>
	public void BeginSimulation(){
		uiController.simulateUIManager.nextGridButton.gameObject.SetActive (false);
		simulationUnderway = true;
		uiController.simulateUIManager.clockManager.StartSimulationUnderwayTimer ();
		EveryplayManager.instance.StartRecording ();
		EveryplayManager.instance.TakeThumbnail ();
		//Reset simulation stats
		energyCollected = 0;
		gridDestroyedPercent = 0f;
		creditsEarned = 0;

		//Get percentage destroyed
		if(allStructures.Length > 0){
			percentDestroyedPerStructure = 100f / allStructures.Length;
		}
		else{
			percentDestroyedPerStructure = 100f;
			mobileAnalyticsManager.EventErrorOccured ("BeginSimulation - No structures Found", "GC001");
		}
		uiController.simulateUIManager.SetEnergyDestroyed ();
		cloudServices.lambdaServices.SetSimGridUnderAttack (true);
	}

	/// <summary>
	/// simulationCompleteEvent fires while simulationMode is still true, so listeners still see
	/// simulation state; the player's own grid is reloaded afterwards.
	/// </summary>
	public void EndSimulation(bool simulationHappened){
		ClearAllProjectiles ();
		ClearAllEnemies ();
		uiController.ResetSimulationUiComponents();
		infoText.text += "right before invoke";
		simulationCompleteEvent.Invoke (0);
		infoText.text += "right after invoke";
		simulationMode = false;
		if(simulationHappened){
			uiController.cloakManager.resetCloak = true;
		}
		ReloadMyGrid ();
		HandleTouch.instance.CenterCamera ();
	}

	/// <summary>
	/// Clears the current structures before the level's grid is loaded, so structures from the
	/// simulated grid are gone before LoadGrid runs.
	/// </summary>
	public void ReloadMyGrid(string level){
		ClearAllStructures ();
		uiController.SetupGridUI (level);
		cloudServices.LoadMyGrid (level);
		SetSparqVisibility (true);
	}

	public void ReloadMyGrid(){
		ReloadMyGrid (cloudServices.GetCurrentMap ());
	}

	public void SwitchEnemyToSpawn(string enemyType){
		// An enemy type missing from the dictionary throws here.
		enemyTypeToSpawn = enemyPrefabDictionary [enemyType];
		uiController.RefreshEnemySpawnButtonsStatus (enemyType);
	}


	/// <summary>
	/// Counts one broken structure during simulation and rebuilds the grids. Credits scale with x
	/// size and level; for example, scale x 2, level "2" and a collect percentage of 1 give ceil(2
	/// × 125 × 1) = 250.
	/// </summary>
	public void StructureBroken(StructureClass sc){

		structureCount--;
		gridDestroyedPercent += percentDestroyedPerStructure;
		energyCollected += sc.energyInStorage * simulationCollectPercentage;
		creditsEarned += Mathf.CeilToInt(sc.transform.localScale.x * (100 + (sc.structureLevel == "1" ? 0 : sc.structureLevel == "2" ? 25 : 50)) * simulationCollectPercentage);
		uiController.simulateUIManager.SetEnergyDestroyed ();
		// With no structures left, the percentage is set to exactly 100 whatever the summed
		// per-structure shares came to.
		if(structureCount == 0){
			gridDestroyedPercent = 100f;
			uiController.ShowSimulationCompleteDialog ();
		}
		ResetNetworks ();
	}

	/// <summary>
	/// Base 100, halved for connectors and multiplied by 1.5 for cspTower, then by 1.5 for a level
	/// starting with "3" or by 1.25 for "2", truncated to int. Examples: cspTower level "3" gives
	/// 225; connector level "2" gives 62.5, which becomes 62. An empty level string throws in
	/// Substring.
	/// </summary>
	public int CreditsFromStructure(string type, string level){
		float credits = 100f;

		if(type == "connector"){
			credits *= .5f;
		}
		else if(type == "cspTower" || type == "connector"){
			credits *= 1.5f;
		}
		if(level.Substring(0, 1) == "3" ){
			credits *= 1.5f;
		}
		else if(level.Substring(0, 1) == "2"){
			credits *= 1.25f;
		}

		return (int)credits;
	}

	//Takes the y and x coords of position to spawn enemy, and spawns currently selected enemy there
	public void SpawnEnemy(Vector3 vector){
		string enemyName = enemyTypeToSpawn.GetComponent<EnemyClass> ().type;
		if(enemyOptionManager.dictionary[enemyName].amountLoaded > 0){
			enemyOptionManager.dictionary [enemyName].amountLoaded--;
			uiController.enemySpawnButtonDictionary [enemyName].SetAmountLoadedText (enemyOptionManager.dictionary [enemyName].amountLoaded);
			GameObject enemyMade = Instantiate (enemyTypeToSpawn, vector, Quaternion.identity);
			EnemyClass newEnemy = enemyMade.GetComponent<EnemyClass> ();
			newEnemy.SetStats (enemyOptionManager.dictionary [enemyName]);
		}
		if(enemyOptionManager.dictionary [enemyName].amountLoaded == 0){
			uiController.enemySpawnButtonDictionary [enemyName].DisableButton ();
			uiController.RefreshEnemySpawnButtonsStatus (enemyName);
		}
	}

	/// <summary>
	/// True only while a simulation is underway, no living enemy is tagged in the scene and no
	/// enemy type has any left loaded.
	/// </summary>
	public bool NoEnemiesRemaining(){
		if(simulationUnderway){
			GameObject[] enemyList = GameObject.FindGameObjectsWithTag ("Enemy");
			foreach(GameObject enemy in enemyList){
				if(enemy != null){
					if(!enemy.GetComponent<EnemyClass> ().isDead){
						return(false);
					}
				}
			}
			foreach(KeyValuePair<string, EnemyOption> kvp in enemyOptionManager.dictionary){
				if(kvp.Value.amountLoaded > 0){
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds the map and its structures, then sets the timestamp and flag so that the next Update
	/// produces the offline energy for structures that now exist. A simulated grid is healed and
	/// shows the next-grid button after 0.5 seconds, except for the "tutorial1" grid; the player's
	/// own grid refreshes its stars, bots and UI.
	/// </summary>
	public void LoadGrid(GridsDynamoDTO grid, bool isSimulationGrid){
		map.InitMap (grid.map);
		awsGridTimestamp = grid.timestamp;
		produceEnergyFromTimestamp = true;
		uiController.simulateUIManager.usernameText.text = grid.user_name;
		foreach(StructureDynamoDTO structure in grid.structures){
			CreateStructureFromDTO (structure);
		}
		if(isSimulationGrid){
			uiController.simulateUIManager.clockManager.StartScoutSimulationTimer ();
			HealAllStructures ();
			if(grid.user_id != "tutorial1"){
				Invoke ("SetNextGridButtonActive", .5f);
			}
		}
		else{
			SetEnergyStar ();
			uiController.worldMapManager.gameObject.SetActive (false);
			uiController.buildUI.SetActive (true);
			purgo.RecalculateBotsInUse ();
			RecalculateCleanAirStar ();
		}
		LoadingPanelManager.instance.Hide ();
	}

	/// <summary>
	/// Runs only while the current map is the highest unlocked one; the next number is zero-padded
	/// to two digits, so "01" becomes "02" and "09" becomes "10".
	/// </summary>
	public void UnlockNextLevel(){
		if(cloudServices.GetCurrentMap() == cloudServices.GetUnlockedMap()){
			int nextMap = int.Parse(cloudServices.GetCurrentMap ()) + 1;
			string nextMapString = (nextMap.ToString ().Length < 2 ? "0" : "") + nextMap.ToString ();
			if(cloudServices.SetUnlockedMap(nextMapString)){
				cloudServices.UpdateDialogInfo ("level" + cloudServices.GetUnlockedMap (), "00");
				mobileAnalyticsManager.EventMapCompleted (cloudServices.GetCurrentMap ());
				if(cloudServices.GetUnlockedMap() == "02" || cloudServices.GetUnlockedMap() == "07"){
					uiController.tutorialManager.InitTutorial (cloudServices.GetUnlockedMap (), "00");
				}
				else{
					uiController.tutorialManager.InitTutorial ("NextMap", "00");
				}
				uiController.worldMapManager.SetUnlocked ();
			}
		}
	}

	/// <summary>
	/// Counts every structure's stored energy scaled by simulationCollectPercentage, so that
	/// percentage must be set first.
	/// </summary>
	public void CalcEnergyAvailable(){
		energyAvailable = 0f;
		foreach(GameObject structObject in allStructures) {
			StructureClass structScript = structObject.GetComponent<StructureClass> ();
			energyAvailable += structScript.energyInStorage * simulationCollectPercentage;
		}
		uiController.simulateUIManager.SetEnergyAvailable ();
	}

	/// <summary>
	/// A grid from the player's highest unlocked map yields everything; each map below that
	/// multiplies by PREVIOUS_MAP_SIM_PERCENT again, so unlocked map 5 against a map 3 grid gives
	/// that constant squared. A string that fails to parse counts as 0.
	/// </summary>
	public void CalculateSimulationCollectPercentage(){
		int unlockedMapNumber = 0;
		int simGridMapNumber = 0;
		int.TryParse (cloudServices.GetUnlockedMap (), out unlockedMapNumber);
		int.TryParse (cloudServices.simGrid.map, out simGridMapNumber);
		this.eLog ("Map ints: " + unlockedMapNumber.ToString () + ":" + simGridMapNumber.ToString());
		if(unlockedMapNumber == simGridMapNumber){
			simulationCollectPercentage = 1f;
		}
		else{
			simulationCollectPercentage = Mathf.Pow (Utils.PREVIOUS_MAP_SIM_PERCENT, (unlockedMapNumber - simGridMapNumber));
		}
		this.eLog (simulationCollectPercentage);
	}

	public void ProduceEnergyFromTimestamp(){
		foreach(GameObject structObject in allStructures) {
			if(structObject != null){
				var structScript = structObject.GetComponent<StructureClass> ();
				structScript.ProduceEnergyFromTimestamp (awsGridTimestamp);
			}
		}
	}

	public void HealAllStructures(){
		foreach(GameObject structObject in allStructures) {
			if(structObject != null){
				var structScript = structObject.GetComponent<StructureClass> ();
				structScript.healthScript.HealFull ();
			}
		}
	}

	/// <summary>
	/// Repairs only structures whose repairCost, as last set by CalcRepairCost, is above zero.
	/// </summary>
	public void RepairAllStructures(){
		foreach(GameObject structObject in allStructures) {
			if(structObject != null){
				var structScript = structObject.GetComponent<StructureClass> ();
				if(structScript.repairCost > 0){
					structScript.RepairStructure ();
				}
			}
		}
	}

	/// <summary>
	/// Calls CalcRepairCost on each live structure first, so the total reflects current damage.
	/// </summary>
	public void UpdateRepairAllCost(){
		repairAllCost = 0f;
		foreach(GameObject structObject in allStructures) {
			if(structObject != null){
				var structScript = structObject.GetComponent<StructureClass> ();
				structScript.CalcRepairCost ();
				repairAllCost += structScript.repairCost;
			}
		}
	}

	/// <summary>
	/// A structure of the type counts only if it is not in the middle of an upgrade.
	/// </summary>
	public bool GridContainsCompleteStructure(string structureType){
		foreach(GameObject structObject in allStructures){
			if(structObject != null){
				StructureClass structScript = structObject.GetComponent<StructureClass> ();
				if(structScript.structureType == structureType){
					if(structScript.upgradingTo == string.Empty || structScript.upgradingTo == null){
						return(true);
					}
				}
			}
		}
		return(false);
	}

	/// <summary>
	/// With too few credits the player pays sparqs for the shortfall, and the success action then
	/// deducts all current credits. Example: cost 1000 with 600 credits means sparqs for 400 and
	/// credits drop to 0. The credits value is read when the player confirms, not when the dialog
	/// opens.
	/// </summary>
	public void PurchasePurgoUpgrade(PurgoUpgrade upgrade){	

		UnityAction<int> successAction = (adjustAmount) => 
		{
			AdjustCredits (-adjustAmount);
			purgo.EquipUpgrade (upgrade.position);
			uiController.novisShopManager.SetPurgoUpgradeInfo ();
			mobileAnalyticsManager.EventPurgoUpgraded (upgrade.type, upgrade.level, upgrade.cost);
			CloudSyncAll (true);
			AudioManager.instance.PlayPurgoUpgrade ();
		};
			
		if(credits >= upgrade.cost){
			successAction (upgrade.cost);
		}
		else{
			int sparqCost = Utils.CalculateSparqCost (0, upgrade.cost - credits);
			UnityAction onYesClick = () => 
			{
				if(PurchaseWithSparqs(sparqCost)){
					successAction (credits);
				}
			};
			uiController.modalPanelGenerator.ConfirmUseSparqs("Not enough credits to buy upgrade! Use SPARQs to generate the the extra " + (upgrade.cost - credits).ToString("N0") + " credits?", sparqCost, onYesClick);
			AudioManager.instance.PlayButtonClickGame ();
		}
	}

	/// <summary>
	/// Four cases, by whether energy covers the level 1 cost and whether a builder bot is free.
	/// Each shortfall opens a sparq dialog, and its callback does the build only if
	/// PurchaseWithSparqs succeeds. The bot index and the structure under construction are captured
	/// when the dialog opens.
	/// </summary>
	public void TryBuildStructure(string structureType, Vector3 structPosition){
		this.eLog (structureType);
		float cost = structureUpgradeManger.dictionary [structureType + "1"].cost;
		GameObject structurePrefab = GetStructurePrefabFromString (structureType);
		int availableBotIndex = purgo.GetAvailableBotIndex ();
		if(structurePrefab == null){
			this.eError ("Failed to try and build structure");
			return;
		}
		// The position is written onto the prefab object and read back for the Instantiate call.
		structurePrefab.transform.position = structPosition;
		if(energy >= cost && availableBotIndex >= 0){
			AdjustEnergy (-cost);
			CreateStructure (structurePrefab, structurePrefab.transform.position, availableBotIndex);
			CloudSyncAll ();
			AudioManager.instance.PlayBuildStructureBegin ();
		}
		else if(energy >= cost){
			availableBotIndex = purgo.GetNextAvailableBuilderBot ();
			StructureClass nextStructUpgraded = GetStructureUnderConstruction (availableBotIndex);
			int sparqCost = Utils.CalculateSparqCost (0, 0, purgo.builderBots [availableBotIndex].completeDate);
			UnityAction onYesClick = () =>
			{
				if(PurchaseWithSparqs(sparqCost)){
					if(nextStructUpgraded != null){
						nextStructUpgraded.UpgradeTo (nextStructUpgraded.upgradingTo);
					}
					AdjustEnergy (-cost);
					CreateStructure (structurePrefab, structurePrefab.transform.position, availableBotIndex);
					CloudSyncAll ();
					AudioManager.instance.PlayBuildStructureBegin ();
				}
			};
			uiController.modalPanelGenerator.ConfirmUseSparqs("All builder bots in use! Use SPARQs to free up a builder bot?", sparqCost, onYesClick);
			AudioManager.instance.PlayButtonClickGame ();
		}
		else if(availableBotIndex >= 0){
			int sparqCost = Utils.CalculateSparqCost (cost - energy, 0);
			UnityAction onYesClick = () =>
			{
				if(PurchaseWithSparqs(sparqCost)){
					AdjustEnergy (-energy);
					CreateStructure (structurePrefab, structurePrefab.transform.position, availableBotIndex);
					CloudSyncAll ();
					AudioManager.instance.PlayBuildStructureBegin ();
				}
			};
			uiController.modalPanelGenerator.ConfirmUseSparqs("Not enough energy to build structure! Use SPARQs to generate the the extra " + (cost - energy).ToString("F0") + " energy?", sparqCost, onYesClick);
			AudioManager.instance.PlayButtonClickGame ();
		}
		else{
			availableBotIndex = purgo.GetNextAvailableBuilderBot ();
			StructureClass nextStructUpgraded = GetStructureUnderConstruction (availableBotIndex);
			int sparqCost = Utils.CalculateSparqCost (cost - energy, 0, purgo.builderBots [availableBotIndex].completeDate);
			UnityAction onYesClick = () =>
			{
				if(PurchaseWithSparqs(sparqCost)){
					if(nextStructUpgraded != null){
						nextStructUpgraded.UpgradeTo (nextStructUpgraded.upgradingTo);
					}
					AdjustEnergy (-energy);
					CreateStructure (structurePrefab, structurePrefab.transform.position, availableBotIndex);
					CloudSyncAll ();
					AudioManager.instance.PlayBuildStructureBegin ();
				}
			};
			uiController.modalPanelGenerator.ConfirmUseSparqs("Not enough energy and no free builder bots! Use SPARQs to begin build?", sparqCost, onYesClick);
			AudioManager.instance.PlayButtonClickGame ();
		}
	}

	/// <summary>
	/// Same four cases as TryBuildStructure, applied to upgrading an existing structure, with a
	/// debounced cloud sync instead of an immediate one.
	/// </summary>
	public void PurchaseStructureUpgrade(StructureUpgradePanel sup, StructureClass sc){		
		int availableBotIndex = purgo.GetAvailableBotIndex ();
		if(energy >= sup.structureUpgrade.cost && availableBotIndex >= 0){
			AdjustEnergy (-sup.structureUpgrade.cost);
			sc.InitUpgradeTo (sup.structureUpgrade, availableBotIndex);
			DelayCloudSyncAll ();
			AudioManager.instance.PlayBuildStructureBegin ();
		}
		else if(energy >= sup.structureUpgrade.cost){
			availableBotIndex = purgo.GetNextAvailableBuilderBot ();
			StructureClass nextStructUpgraded = GetStructureUnderConstruction (availableBotIndex);
			int sparqCost = Utils.CalculateSparqCost (0, 0, purgo.builderBots [availableBotIndex].completeDate);
			UnityAction onYesClick = () =>
			{
				if(PurchaseWithSparqs(sparqCost)){
					if(nextStructUpgraded != null){
						nextStructUpgraded.UpgradeTo (nextStructUpgraded.upgradingTo);
					}
					AdjustEnergy (-sup.structureUpgrade.cost);
					sc.InitUpgradeTo (sup.structureUpgrade, availableBotIndex);
					DelayCloudSyncAll ();
					AudioManager.instance.PlayBuildStructureBegin ();
				}
			};
			uiController.modalPanelGenerator.ConfirmUseSparqs("All builder bots in use! Use SPARQs to free up a builder bot?", sparqCost, onYesClick);
			AudioManager.instance.PlayButtonClickGame ();
		}
		else if(availableBotIndex >= 0){
			int sparqCost = Utils.CalculateSparqCost (sup.structureUpgrade.cost - energy, 0);
			UnityAction onYesClick = () => {
				if(PurchaseWithSparqs(sparqCost)){
					AdjustEnergy (-energy);
					sc.InitUpgradeTo (sup.structureUpgrade, availableBotIndex);
					DelayCloudSyncAll ();
					AudioManager.instance.PlayBuildStructureBegin ();
				}
			};
			uiController.modalPanelGenerator.ConfirmUseSparqs("Not enough energy to build structure! Use SPARQs to generate the the extra " + (sup.structureUpgrade.cost - energy).ToString("F0") + " energy?", sparqCost, onYesClick);
			AudioManager.instance.PlayButtonClickGame ();
		}
		else{
			availableBotIndex = purgo.GetNextAvailableBuilderBot ();
			StructureClass nextStructUpgraded = GetStructureUnderConstruction (availableBotIndex);
			int sparqCost = Utils.CalculateSparqCost (sup.structureUpgrade.cost - energy, 0, purgo.builderBots [availableBotIndex].completeDate);
			UnityAction onYesClick = () => {
				if(PurchaseWithSparqs(sparqCost)){
					if(nextStructUpgraded != null){
						nextStructUpgraded.UpgradeTo (nextStructUpgraded.upgradingTo);
					}
					AdjustEnergy (-energy);
					sc.InitUpgradeTo (sup.structureUpgrade, availableBotIndex);
					DelayCloudSyncAll ();
					AudioManager.instance.PlayBuildStructureBegin ();
				}
			};
			uiController.modalPanelGenerator.ConfirmUseSparqs("Not enough energy and no free builder bots! Use SPARQs to begin upgrade?", sparqCost, onYesClick);
			AudioManager.instance.PlayButtonClickGame ();
		}
	}

	/// <summary>
	/// Checks energy first, then the zb cap; for example, zbMax 10 with 8 current and 3 requested
	/// gives 11 &gt; 10, which fails.
	/// </summary>
	public bool PurchaseEnemy(int cost, int zbs){
		if(energy >= cost){
			if(purgo.zbMax >= purgo.zbCurrent + zbs){
				AdjustEnergy (-cost);
				purgo.zbCurrent += zbs;
				DelayCloudSyncPlayerInfo ();
				return(true);
			}
			infoText.text = "not enough zbs";
		}
		else{
			infoText.text = "not enough energy";
		}
		return(false);
	}

	/// <summary>
	/// Returns null if the bot is working on another map; otherwise the last structure whose
	/// upgrade the bot is building. Every allStructures entry is assumed to be live here.
	/// </summary>
	public StructureClass GetStructureUnderConstruction(int botIndex){
		if(purgo.builderBots[botIndex].map != map.level){
			return null;
		}
		StructureClass foundStruct = null;
		for(int i = 0; i < allStructures.Length; i++){
			var structClass = allStructures [i].GetComponent<StructureClass> ();
			if(!string.IsNullOrEmpty(structClass.upgradingTo) && structClass.upgradingBot == botIndex && purgo.BotIsBuildingStructure(structClass)){
				//Return structure
				foundStruct = structClass;
			}
		}
		return foundStruct;
	}

	//returns true if you have enough sparqs, false if not, and shows the not enough sparqs dialog if not
	public bool PurchaseWithSparqs(int sparqCost){
		if(sparqs >= sparqCost){
			AdjustSparqs (-sparqCost);
			return(true);
		}
		infoText.text = "Not enough sparqs!";
		uiController.modalPanelGenerator.Invoke ("NotEnoughSparqs", .3f);
		return(false);
	}

	/// <summary>
	/// Refunds energy and zbs only for the queued count, then clears the queue; loaded enemies
	/// stay. The refund goes through AdjustEnergy, so it can be capped by storage.
	/// </summary>
	public void RefundEnemyOfType(string enemyName){
		AdjustEnergy (enemyOptionManager.dictionary [enemyName].currentCost * enemyOptionManager.dictionary[enemyName].amountQueued);
		purgo.zbCurrent -= enemyOptionManager.dictionary [enemyName].currentZbs * enemyOptionManager.dictionary[enemyName].amountQueued;
		enemyOptionManager.dictionary[enemyName].amountQueued = 0;
		DelayCloudSyncPlayerInfo ();
	}

	/// <summary>
	/// For each enemy type: seconds until the next one completes, plus the time for the rest of the
	/// queue; the largest over all types is returned, never less than 0. Example: next done in 20
	/// seconds with 3 queued at 30 seconds each gives 20 + 60 = 80.
	/// </summary>
	public double GetEnemyLoadFinishedTime(){
		double totalTimeToLoadEnemies = 0;
		foreach(KeyValuePair<string, EnemyOption> kvp in enemyOptionManager.dictionary){
			double timeUntilFinished = (kvp.Value.timeNextCompleted - DateTime.UtcNow).Add (new TimeSpan (0, 0, ((kvp.Value.amountQueued - 1) * kvp.Value.timeToLoad))).TotalSeconds;
			if(totalTimeToLoadEnemies < timeUntilFinished){
				totalTimeToLoadEnemies = timeUntilFinished;
			}
		}
		return(totalTimeToLoadEnemies);
	}

	/// <summary>
	/// zbCurrent counts loaded and queued enemies, zbLoaded only the loaded ones, both weighted by
	/// each type's currentZbs.
	/// </summary>
	public void RecalculatePurgoZbs(){
		purgo.zbCurrent = 0;
		purgo.zbLoaded = 0;
		foreach(KeyValuePair<string, EnemyOption> kvp in enemyOptionManager.dictionary){
			purgo.zbCurrent += kvp.Value.currentZbs * (kvp.Value.amountLoaded + kvp.Value.amountQueued);
			purgo.zbLoaded += kvp.Value.currentZbs * kvp.Value.amountLoaded;
		}
		uiController.programSimulationManager.RefreshZbText ();
	}

	/// <summary>
	/// Sums the caps of every structure in the snapshot and compares the total with the map's
	/// requirement.
	/// </summary>
	public void RecalculateCleanAirStar(){
		caps = 0;
		foreach(var structure in allStructures){
			caps += structure.GetComponent<StructureClass> ().caps;
		}
		uiController.mapUIManager.SetCleanAirStar (caps, map.capsNeeded);
	}

	public void AdjustEnergy(float amount){
		AdjustEnergy (amount, true);
	}

	/// <summary>
	/// A result above purgo.energyStorage is set to the storage instead; there is no lower bound.
	/// Example: storage 500, energy 450, adding 100 gives 500. collectEnergyEvent fires on every
	/// change, spending included.
	/// </summary>
	public void AdjustEnergy(float amount, bool andSync){
		this.eLog ("Energy: " + energy + " -> " + (energy + amount));
		if(((amount + energy) > purgo.energyStorage)){
			energy = purgo.energyStorage;
		}
		else{
			energy += amount;
		}
		uiController.SetEnergyGroupInfo ();
		if(andSync){
			DelayCloudSyncPlayerInfo ();
		}
		if(collectEnergyEvent != null){
			collectEnergyEvent.Invoke (0);
		}
	}

	public void AdjustCredits(int amount){
		AdjustCredits (amount, true);
	}

	public void AdjustCredits(int amount, bool andSync){
		credits += amount;
		uiController.SetCreditsGroupInfo ();
		if(andSync){
			DelayCloudSyncPlayerInfo ();
		}
	}

	public void AdjustSparqs(int amount){
		AdjustSparqs (amount, true);
	}

	/// <summary>
	/// Below 50 sparqs the low-sparqs tutorial starts, but only once the level01 dialog is done, if
	/// it has not been shown yet and no tutorial is running.
	/// </summary>
	public void AdjustSparqs(int amount, bool andSync){
		this.eLog ("Sparqs: " + sparqs + " -> " + (sparqs + amount));
		sparqs += amount;
		uiController.SetSparqsGroupInfo ();
		if(andSync){
			DelayCloudSyncPlayerInfo ();
		}
		if(sparqs < 50 && !cloudServices.AlreadyCompletedDialog("LowSparqs") && cloudServices.AlreadyCompletedDialog("level01") && !uiController.tutorialManager.CurrentlyInTutorial()){
			uiController.tutorialManager.InitTutorial ("LowSparqs", "00");
		}
	}

	/// <summary>
	/// The upper bound is 25 minus the unlocked map number, replaced by 15 when it is 10 or less.
	/// Map 3 gives a float in 10..22, floored to 10 up to 22.
	/// </summary>
	public int GetRandomSparqs(){
		float sparqMax = 25f - float.Parse (cloudServices.GetUnlockedMap ());
		if((sparqMax) <= 10f){
			this.eError ("Hmm should not be less than 10");
			sparqMax = 15f;
		}
		return Mathf.FloorToInt(UnityEngine.Random.Range (10f, sparqMax));
	}

	/// <summary>
	/// At most one chance per 24 hours after the last success, with probability 0.3 minus 0.06 per
	/// unlocked map and at least 0.01. Map 2 gives 0.18, and map 5 falls to the 0.01 floor. The
	/// date is stored only on success, so a failed roll can be retried on the next call.
	/// </summary>
	public void RandomChusterSparqs(){
		if(uiController.tutorialManager.CurrentlyInTutorial()){
			return;
		}
		DateTime lastSparqChance = DateTime.MinValue;
		if(!string.IsNullOrEmpty(cloudServices.gridDataSet.Get("randomSparqsDate"))){
			lastSparqChance = Convert.ToDateTime (cloudServices.gridDataSet.Get ("randomSparqsDate")).ToUniversalTime ();
			if((DateTime.UtcNow - lastSparqChance).TotalHours < 24){
				return;
			}
		}
		float randomChusterChance = .3f - (.06f * float.Parse(cloudServices.GetUnlockedMap ()));
		randomChusterChance = (randomChusterChance <= .01f) ? .01f : randomChusterChance;
		float randNumb = UnityEngine.Random.Range (0f, 1f);
		if(randNumb <= randomChusterChance){
			uiController.tutorialManager.InitTutorial ("FoundSparqs", "00");
			cloudServices.gridDataSet.Put ("randomSparqsDate", DateTime.UtcNow.ToString("O"));
		}
	}

	public float RecalculateEnergyCapacity(){
		float capacity = 0f;
		foreach(GameObject structure in allStructures){
			capacity += structure.gameObject.GetComponent<StructureClass> ().energyStorageCapacity;
		}
		return(capacity);
	}

	/// <summary>
	/// Debounce: repeated calls within 0.5 seconds cause a single SetEnergyStar.
	/// </summary>
	public void DelaySetEnergyStar(){
		CancelInvoke ("SetEnergyStar");
		Invoke ("SetEnergyStar", .5f);
	}

	public void SetEnergyStar(){
		uiController.mapUIManager.SetEnergyCapacityStar (RecalculateEnergyCapacity(), map.energyCapacityNeeded);
	}

	/// <summary>
	/// Skipped if the simulation has already begun during the 0.5 second delay set in LoadGrid.
	/// </summary>
	public void SetNextGridButtonActive(){
		if(!simulationUnderway)
			uiController.simulateUIManager.nextGridButton.gameObject.SetActive (true);
	}

	/// <summary>
	/// Restores up to 3 sparqs from "x|y" pairs separated by ':', then spawns one at random per
	/// full 4 hours since the last creation until there are 3. A missing timestamp counts as 5
	/// hours ago, which gives one spawn. Example: 9 hours spawns at 9 and 5, not at 1, and stops at
	/// -3.
	/// </summary>
	public void LoadSparqInstances(string sparqText, string lastTimeSparqCreatedString){
		ClearAllSparqInstances ();
		DateTime lastTimeSparqCreated;
		double hoursSinceLastSpawn = 0f;
		int maxSparqs = 3;
		string[] sparqTextInstances = sparqText.Split (':');
		foreach(string sparqInstance in sparqTextInstances){
			if(!string.IsNullOrEmpty(sparqInstance)){
				string[] coords = sparqInstance.Split ('|');
				// The stored second coordinate becomes the world z position, with the height fixed
				// at 1.
				float x = float.Parse (coords [0]);
				float y = float.Parse (coords [1]);
				CreateSparqInstance (x, y);
			}
			if(sparqInstances.Count >= maxSparqs){
				break;
			}
		}
		if(string.IsNullOrEmpty(lastTimeSparqCreatedString)){
			lastTimeSparqCreated = DateTime.UtcNow.AddHours (-5);
		}
		else{
			lastTimeSparqCreated = Convert.ToDateTime (lastTimeSparqCreatedString).ToUniversalTime ();
		}
		hoursSinceLastSpawn = (DateTime.UtcNow - lastTimeSparqCreated).TotalHours;
		for(;sparqInstances.Count < maxSparqs && hoursSinceLastSpawn >= 0; hoursSinceLastSpawn -= 4){
			if(hoursSinceLastSpawn >= 4){
				float x = UnityEngine.Random.Range (-15f, 15f);
				float y = UnityEngine.Random.Range (-9f, 9f);
				CreateSparqInstance (x, y);
			}
		}
	}

	/// <summary>
	/// Every creation, restored ones included, writes the current UTC time as the last-created time
	/// used by LoadSparqInstances.
	/// </summary>
	public void CreateSparqInstance(float x, float y){
		GameObject newSparq = Instantiate (sparqInstancePrefab, new Vector3(x, 1, y), sparqInstancePrefab.transform.rotation);
		sparqInstances.Add (newSparq);
		cloudServices.gridDataSet.Put ("sparqInstanceLastCreatedOn", DateTime.UtcNow.ToString("O"));
	}

	public void SetSparqVisibility(bool value){
		foreach(GameObject sparqInstance in sparqInstances){
			sparqInstance.SetActive (value);
		}
	}

	/// <summary>
	/// The simulate UI being active outside simulation mode is treated as broken state and leads to
	/// an error exit.
	/// </summary>
	public void SimulationModeBugCheck(){
		if(!simulationMode && uiController.simulateUIManager.gameObject.activeSelf){
			uiController.modalPanelGenerator.ErrorExit ("Hmmm...something broke.", "SMBC001");
		}
	}
}
