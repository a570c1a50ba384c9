/*
 * Beam tower that holds a single arc on its target and deals damage continuously while the arc is
 * active, instead of the base per-shot attack. LateUpdate drops dead enemies and picks the closest
 * one when there is no target. SimulationUnderwayUpdate fires once the cooldown passes, and Fire
 * either reactivates the existing arc or instantiates one from shot. ClearLaser hides the arc and
 * restarts the cooldown, and OnDestroy removes the arc along with the tower.
 */
using UnityEngine;

public class S_CSPTower : StructureClass {

    public GameObject arc1;
    public GameObject arc2;
    public GameObject arc3;

    [HideInInspector]
    public ArcReactor_Arc currentArc;
    [HideInInspector]
    public HealthScript targetHS;

    public override void Awake()
    {
        base.Awake();
        canAttack = true;
        attackBuffer = 0.9f;
    }

    // override structure's simulation update function
    public override void SimulationUnderwayUpdate()
    {
        //default structure attack functions are unneccesary
        if (!broken && target && (currentArc == null || !currentArc.gameObject.activeSelf))         //if we have a target
        {                                                                                            //and we're not currently attacking it
            // ClearLaser pushes nextFire forward by fireRate, so a cleared beam waits that long
            // before it lights again.
            if (Time.time > nextFire)
            {                                                                                         //and we've cooled down,
                Fire();                                                                               //we can fire.
                return;
            }
        }

        //CSP Tower overrides the damage to be constant while the beam is on the ball.
        if (target && currentArc != null && currentArc.gameObject.activeSelf) {
            // Damage scales with frame time, so attackPower is damage per second: at 30 power and
            // 60 frames per second, each frame deals 0.5.
            targetHS.TakeDamage(Time.deltaTime * attackPower / 1f);
        }
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
        if (!broken && string.IsNullOrEmpty(upgradingTo)) {
            RemoveNullEnemies();

            if (!target) { // if we don't have a target
                if (enemiesInRange.Count > 0) {
                    // Clearing before retargeting hides the old arc and starts a cooldown, so the
                    // new target is not hit until fireRate has passed.
                    ClearLaser();
                    SetTarget(GetClosestEnemy());
                }
            }
        }

        //clear it out if we have no target but we're somehow still firing.
        if (!target && currentArc != null) {
            ClearLaser();
        }
    }

    public override void Fire()
    {
        CreateNewLaser();
    }

    public override void BreakStructure() {
        base.BreakStructure();
        ClearLaser();
    }

    public override void SetLevelTo(StructureUpgrade su)
    {
        base.SetLevelTo(su);
        
        SetLaser(su);
    }

    public void SetLaser(StructureUpgrade su) {
        if (su != null) {
            // 3B uses arc3, levels 2 and 3A share arc2, and any other level uses arc1; a null
            // upgrade keeps the current shot.
            if (su.level == "3B") {
                shot = arc3;
            } else if (su.level == "2" || su.level == "3A") {
                shot = arc2;
            } else {
                shot = arc1;
            }
        }
    }

    public override void SetTarget(Transform newTarget) {
        target = newTarget;
        targetHS = target.gameObject.GetComponent<HealthScript>();
    }

    public void CreateNewLaser()
    {
        if (currentArc != null)
        {   //if we have already created a laser arc to shoot
            // The arc object is reused, with its shape repointed from the spawn point to the
            // current target, so each tower keeps one arc.
            currentArc.shapeTransforms = new[] { shotSpawn.transform, target.transform };
            currentArc.gameObject.SetActive(true);
        }
        else
        {   //else instantiate a new one.
            GameObject newArc = Instantiate(shot, shotSpawn.position, shotSpawn.rotation);
            currentArc = newArc.GetComponent<ArcReactor_Arc>();
            currentArc.shapeTransforms = new[] { shotSpawn.transform, target.transform };
        }
    }

    public void ClearLaser() {
        nextFire = Time.time + fireRate;
        if (currentArc != null) {
            currentArc.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {   //if we get destroyed our laser has to go with us...
        if (currentArc != null)
        {
            Destroy(currentArc.gameObject);
        }
    }
}
