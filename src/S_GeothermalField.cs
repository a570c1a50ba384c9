/*
 * Area structure that damages every enemy in range at once and slows them while they stay inside.
 * It never takes a target, and SimulationUnderwayUpdate fires on a timer. Each entering enemy gets
 * a speed effect keyed by this structure's ID, leaving removes that effect, and breaking releases
 * every enemy still in range.
 */
using UnityEngine;

public class S_GeothermalField : StructureClass {

    public override void Awake() {
        base.Awake();
        canAttack = true;
        attackBuffer = 0f;
    }

    public override void Fire() {
        // The cooldown is set even when attackPower is 0, so the timer keeps running.
        nextFire = Time.time + fireRate;
        if (attackPower > 0) {
            for (int i = 0; i < enemiesInRange.Count; i++) {
                if (enemiesInRange[i] != null) {
                    enemiesInRange[i].healthScript.TakeDamage(attackPower);
                    gameController.uiController.damageMarkerGenerator.InstantiateNewDamageMarker(enemiesInRange[i].gameObject.transform.position, attackPower);
                }
            }
        }
    }

    public override void SetTarget(Transform newTarget) {
        //No Targets!
    }

//checking time instead of frame.
    public override void SimulationUnderwayUpdate() {
        RemoveNullEnemies();
        if (!broken && canAttack) {
            if(Time.time > nextFire) {
                Fire();
            }
        }
    }

    public override void OnEnemyEnterRange(EnemyClass enemy) {
        base.OnEnemyEnterRange(enemy);
        // The slow strength comes from the upgrade entry keyed by type plus level, and keying the
        // effect by objectID lets exit remove just this structure's effect.
        enemy.AddStatusEffect(objectID.ToString(), StatusType.Speed, gameController.structureUpgradeManger.dictionary[structureType + structureLevel].attackSlowsEnemies);
    }

    public override void OnEnemyExitRange(EnemyClass enemy) {
        base.OnEnemyExitRange(enemy);
        enemy.RemoveStatusEffect(objectID.ToString());
    }

    public override void BreakStructure() {
        base.BreakStructure();
        rangeCollider.enabled = false;
        RemoveNullEnemies();
        // The loop ends only when each exit call or null sweep shrinks the list, so
        // base.OnEnemyExitRange must remove the enemy.
        while (enemiesInRange.Count > 0) {
            if (enemiesInRange[0] != null) {
                OnEnemyExitRange(enemiesInRange[0]);
            } else {
                RemoveNullEnemies();
            }
        }
    }
}
