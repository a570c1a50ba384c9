/*
 * Controls one attacking unit during a simulation. Each frame it either retargets to the nearest
 * unbroken object tagged Structure, or faces its current target, walks straight toward it until
 * within range plus that structure's attackBuffer, and fires on a fireRate cooldown. SetStats
 * loads per-level values from an EnemyOption, and status effects keyed by id are recombined into
 * multipliers for range, speed, attack power and regeneration. On death it updates the
 * GameController's shared enemiesUsedDictionary tallies, spawns three crawlers if it is a hatcher,
 * and asks the UI to show completion once no enemies remain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class EnemyClass : MonoBehaviour
{
    /// <summary>
    /// Found by tag in Awake, then used for the simulation flag, the structure count, prefabs,
    /// enemy options and the shared used-enemy tallies.
    /// </summary>
    GameController gameController;

    [AlertIfNull] public Animator animator;

    [AlertIfNull] public GameObject shot;
    [AlertIfNull] public Transform shotSpawn;

    public string type;
    [ReadOnly] public int level;
    [ReadOnly] public float fireRate;
    [ReadOnly] public float range;
    [ReadOnly] public float speed;                  // Movement speed of the enemy
    [ReadOnly] public float attackPower;            // Damage power of an enemy attack
    [ReadOnly] public bool isDead = false;

    [AlertIfNull] public HealthScript healthScript;

    /// <summary>
    /// Holds the active effects keyed by a caller-chosen id, and the multipliers below are always
    /// rebuilt from it.
    /// </summary>
    private Dictionary<string, StatusEffect> statusEffectDictionary;
    private float healthMultiplyer = 1.0f;
    private float attackPowerMultiplyer = 1.0f;
    private float rangeMultiplyer = 1.0f;
    private float speedMultiplyer = 1.0f;
    private float healthRegenMultiplyer = 0.0f;

    /// <summary>
    /// The Time.time after which the next shot may fire.
    /// </summary>
    private float nextFire;
    private Transform target;
    /// <summary>
    /// Distance to the target's edge, updated each frame while engaged; the movement check reads
    /// the value left from the previous frame.
    /// </summary>
    [ReadOnly] public float distToTarget;
    private AudioSource audioSource;
    public AudioClip spawnClip;
    [AlertIfNull] public AudioClip attackClip;
    [AlertIfNull] public AudioClip enemyDeathClip;

    void Awake()
    {
        GameObject GC = GameObject.FindWithTag("GameController");
        if (GC != null)
        {
            gameController = GC.GetComponent<GameController>();
        }

        if (gameController == null)
        {
            Debug.Log("Cannot Find Game Controller");
        }

        statusEffectDictionary = new Dictionary<string, StatusEffect>();

        audioSource = GetComponent<AudioSource>();
    }
    // Use this for initialization
    void Start()
    {
        if (spawnClip != null)
        {
            PlayClip(spawnClip);
        }
    }

    // If targeting a structure, ensure it is still operational. If not disengage.
    void Update()
    {
        // Needs both a live target and a running simulation; otherwise the unit only looks for a
        // new target.
        if (target && gameController.simulationUnderway)
        {
            // If structure is destroyed/broken, find a new target
            StructureClass s = target.gameObject.GetComponent<StructureClass>();

            if (s.broken)
            {
                SetTarget();
            }
            else
            {
                transform.LookAt(target.position); // Constantly keeps looking at the target (for turrets)

                // The move decision uses distToTarget from the previous frame, before it is
                // recomputed below, so the unit can take one more step after coming into range.
                if (distToTarget > (range * rangeMultiplyer) + s.attackBuffer)
                {
                    transform.position += transform.forward * Time.deltaTime * speed * speedMultiplyer; //move to it in a straight line

                    ShowRunningAnimation();
                }

                // Subtracting (scale.x - 1)/2 measures toward the structure's edge relative to a
                // unit-sized structure; for example, a structure of scale 3 whose centre is 5 away
                // gives 4.
                distToTarget = Vector3.Distance(target.position, transform.position) - ((target.localScale.x - 1) / 2); // Accounts for the size of the structure is it is reached

                //close enough to attack
                if (Time.time > nextFire && distToTarget <= (range * rangeMultiplyer)+ s.attackBuffer)
                {
                    ShowAttackingAnimation();
                    // The cooldown is set before firing, so with a fireRate of 0.5 a unit in range
                    // shoots at most twice a second.
                    nextFire = Time.time + fireRate;
                    Fire();
                }
            }
        }
        else
        {
            // Retargets every frame while structures remain; if none are unbroken, target keeps
            // its previous value.
            if (gameController.structureCount > 0) //check against structure count (which means that there are still structures to attack)
            {
                SetTarget();
            }
        }

        if (healthRegenMultiplyer > 0)
        {
            // Regeneration runs whether or not the unit is engaged, so a regen value of 2 adds 2
            // health per second.
            healthScript.currentHealth += healthRegenMultiplyer * Time.deltaTime;
        }
    }

    public void PlayClip(AudioClip clip)
    {
        // Nothing plays when sound effects are off, and assigning the clip replaces whatever the
        // source was playing.
        if (AudioManager.instance.soundFx)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
    }

    public void SetTarget(Transform newTarget)
    {
        // A null argument keeps the current target, which the unit still turns to face.
        if (newTarget)
        {
            target = newTarget;
        }

        transform.LookAt(target.position);
    }

    public void SetTarget()
    {
        FindNearestTarget();

        if (target)
        {
            transform.LookAt(target.position);
        }
    }

    public void ShowIdleAnimation()
    {
        if (animator != null)
        {
            animator.SetInteger("state", (int)EnemyAnimationStates.Idle);
        }
    }

    public void ShowRunningAnimation()
    {
        if (animator != null)
        {
            animator.SetInteger("state", (int)EnemyAnimationStates.Running);
        }
    }

    public void ShowAttackingAnimation()
    {
        if (animator != null)
        {
            animator.SetInteger("state", (int)EnemyAnimationStates.Attacking);
        }
    }

    void FindNearestTarget() // Seeks the nearest target
    {
        var structures = GameObject.FindGameObjectsWithTag("Structure"); // Target structures on the grid
        // Starting value for the search: a structure farther than 100000 units away is never
        // chosen.
        float targetDistance = 100000; //distance from target

        for (var i = 0; i < structures.Length; i++)
        {
            // Measures to the structure's edge using half its x scale; a broken structure is
            // skipped even when it is nearest, and if none qualifies, target keeps its previous
            // value.
            float currDistance = Vector3.Distance(structures[i].transform.position, transform.position) - (structures[i].transform.localScale.x / 2);

            if (targetDistance > currDistance) //if the distance is less than the current lowest distance, run
            {
                StructureClass s = structures[i].GetComponent<StructureClass>();

                if (!s.broken)
                {
                    targetDistance = currDistance;
                    target = structures[i].transform;
                }
                else
                {
                    // Don't consider
                }
            }
        }
    }

    void Fire()
    {
        // At first, shot is the prefab; the first call instantiates it and reassigns shot to that
        // instance, whose name Unity ends with (Clone), so later calls reposition and reactivate
        // the same single projectile.
        if (shot.gameObject.name.Contains("(Clone)"))
        {
            shot.transform.rotation = shotSpawn.rotation;  // launch the shot out the shotSpawn location
            shot.transform.position = shotSpawn.position;  // launch the shot out the shotSpawn location
            shot.gameObject.SetActive(true);
        }
        else
        {
            shot = Instantiate(shot, shotSpawn.position, shotSpawn.rotation); // launch the shot out the shotSpawn location
        }

        DestroyByContact dbc = shot.GetComponent<DestroyByContact>();
        // For example, an attackPower of 10 with a multiplier of 1.5 gives 15 per shot.
        dbc.damageAmount = attackPower * attackPowerMultiplyer; // A powerful enemy will have more powerful shots

        if (target != null && type == "crawler")
        {
            var sc = target.gameObject.GetComponent<StructureClass>();
            if (sc != null)
            {
                if (sc.structureType == "connector"
                    || sc.structureType == "battery"
                    || sc.structureType == "bambooField")
                {
                    // With the same numbers, a crawler deals 45 against connectors, batteries and
                    // bamboo fields.
                    dbc.damageAmount = attackPower * 3 * attackPowerMultiplyer; // A crawler does triple damage on these structures
                }
            }
        }

        // Homing missile (available to advanced units)
        var homing = shot.GetComponent<Seeker>();
        if (homing != null)
        {
            // A projectile that carries a Seeker is steered toward this unit's current target.
            homing.SetTarget(target);
        }

        PlayClip(attackClip);
    }

    public void OnDeath()
    {
        isDead = true;

        PlayClip(enemyDeathClip);

        // Check and see if enemy dropps other enemies
        if (type == "hatcher")
        {
            // drops three crawlers
            GameObject cgo = Instantiate(gameController.enemyPrefabDictionary["crawler"], new Vector3(transform.position.x, Utils.ENEMY_Y_POSITION, transform.position.z), Quaternion.identity);
            // The three crawlers form a small triangle at ENEMY_Y_POSITION: one at the death spot,
            // and two half a unit to the left and right and half a unit back on z; each one gets
            // crawler stats.
            InitDroppedCrawler(cgo);

            GameObject cgo2 = Instantiate(gameController.enemyPrefabDictionary["crawler"], new Vector3(transform.position.x - (1.0f / 2), Utils.ENEMY_Y_POSITION, transform.position.z - (1.0f / 2)), Quaternion.identity);
            InitDroppedCrawler(cgo2);

            GameObject cgo3 = Instantiate(gameController.enemyPrefabDictionary["crawler"], new Vector3(transform.position.x + (1.0f / 2), Utils.ENEMY_Y_POSITION, transform.position.z - (1.0f / 2)), Quaternion.identity);
            InitDroppedCrawler(cgo3);

            // The spawned crawlers are counted as loaded only when crawler is already a tracked
            // type.
            if (gameController.enemiesUsedDictionary.ContainsKey("crawler"))
                gameController.enemiesUsedDictionary["crawler"].numLoaded += 3;
        }

        // Types missing from the dictionary are not tallied as destroyed.
        if (gameController.enemiesUsedDictionary.ContainsKey(type))
        {
            gameController.enemiesUsedDictionary[type].numDestroyed += 1;
        }

        if (gameController.NoEnemiesRemaining())
        {
            gameController.uiController.ShowSimulationCompleteDialog();
        }
    }

    public void DestroySelf()
    {
        if (healthScript.HealthbarPrefab != null)
        {
            // The health bar object referenced by healthScript is destroyed along with this unit.
            Destroy(healthScript.HealthbarPrefab.gameObject);
        }

        Destroy(gameObject);
    }

    public void SetStats(EnemyOption eo)
    {
        this.type = eo.type;

        this.level = eo.level;

        // Every stat array is indexed by level, so level must be a valid index into each of them.
        this.fireRate = eo.fireRate[eo.level];
        this.range = eo.range[eo.level];
        this.speed = eo.speed[eo.level];
        this.attackPower = eo.attackPower[eo.level];

        // Health is not controlled by enemies. Structures also have health (defense) and these compete in battle.
        healthScript.maxHealth = eo.health[eo.level];
        healthScript.currentHealth = eo.health[eo.level];
    }

    private void ResetMultiplyers()
    {
        healthMultiplyer = 1.0f;
        attackPowerMultiplyer = 1.0f;
        rangeMultiplyer = 1.0f;
        speedMultiplyer = 1.0f;
        healthRegenMultiplyer = 0.0f;
    }

    /// <summary>
    /// A duplicate id is ignored, so adding it again keeps the original type and value instead of
    /// refreshing them.
    /// </summary>
    public void AddStatusEffect(string id, StatusType type, float value)
    {
        if (!statusEffectDictionary.ContainsKey(id))
        {
            statusEffectDictionary.Add(id, new StatusEffect(type, value));
            SetStatusMultiplyers();
        }
    }

    public void RemoveStatusEffect(string id)
    {
        // Removing an unknown id does nothing.
        if (statusEffectDictionary.ContainsKey(id))
        {
            statusEffectDictionary.Remove(id);
            SetStatusMultiplyers();
        }
    }

    private void SetStatusMultiplyers()
    {
        // Rebuilt from scratch so that removing an effect leaves nothing behind; effect values are
        // added to a base of 1, so Speed effects of -0.3 and +0.5 give 1.2.
        ResetMultiplyers();

        foreach (KeyValuePair<string, StatusEffect> status in statusEffectDictionary)
        {
            switch (status.Value.type)
            {
                case StatusType.Health:
                    healthMultiplyer += status.Value.value;

                    // The 0.05 floor is applied after each addition, so the result can depend on
                    // enumeration order: -1.2 then +0.5 gives 0.55, while +0.5 then -1.2 gives
                    // 0.3.
                    if (healthMultiplyer <= 0)
                    {
                        healthMultiplyer = 0.05f;
                    }

                    break;
                case StatusType.AttackPower:
                    attackPowerMultiplyer += status.Value.value;

                    if (attackPowerMultiplyer <= 0)
                    {
                        attackPowerMultiplyer = 0.05f;
                    }

                    break;
                case StatusType.Range:
                    rangeMultiplyer += status.Value.value;

                    if (rangeMultiplyer <= 0)
                    {
                        rangeMultiplyer = 0.05f;
                    }

                    break;
                case StatusType.Speed:
                    speedMultiplyer += status.Value.value;

                    if (speedMultiplyer <= 0)
                    {
                        speedMultiplyer = 0.05f;
                    }

                    break;
                case StatusType.HealthRegen:
                    // Regeneration starts at 0 and has no floor; a total of zero or less turns
                    // regeneration off in Update rather than draining health.
                    healthRegenMultiplyer += status.Value.value;

                    break;
            }
        }
    }

    public void InitDroppedCrawler(GameObject cgo)
    {
        var eScript = cgo.GetComponent<EnemyClass>();

        if (eScript == null)
        {
            // Objects without an EnemyClass keep their prefab defaults.
            return;
        }

        // The crawler option supplies stats at whatever level it stores.
        eScript.SetStats(gameController.enemyOptionManager.dictionary["crawler"]); // Constructs crawler
    }
}
