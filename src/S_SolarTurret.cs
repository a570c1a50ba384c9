/*
 * Turret that aims at the closest enemy and fires a bolt toward it. While it can attack, is intact
 * and is not upgrading, it drops dead enemies, turns toward its target or picks a new one, then
 * lets the base update decide when to call Fire.
 */
using UnityEngine;

public class S_SolarTurret : StructureClass {

    [HideInInspector]
    public Renderer rend;
    public GameObject bolt3b;
    public AudioClip shotClip;

    public override void Awake() {
        base.Awake();
        attackBuffer = 0.55f;
        canAttack = true;
        rend = gameObject.GetComponentInChildren<Renderer>();
    }

    public override void SimulationUnderwayUpdate() {
        if (canAttack && !broken && string.IsNullOrEmpty(upgradingTo)) {
            RemoveNullEnemies();
            if (target) { // if we have a target
                turretSpriteOutlineRend.gameObject.transform.parent.LookAt(target.position);
            } else {
                if (enemiesInRange.Count > 0) {
                    SetTarget(GetClosestEnemy());
                }
            }
        }
        base.SimulationUnderwayUpdate();
    }

    public override void Fire() {
        nextFire = Time.time + fireRate;
        // Unity names instantiated copies with "(Clone)", so after the first shot the field holds
        // the spawned bolt, which is moved back and reactivated instead of being created again.
        if (shot.gameObject.name.Contains("(Clone)")) {
            shot.transform.rotation = shotSpawn.rotation;
            shot.transform.position = shotSpawn.position;
            shot.gameObject.SetActive(true);
        } else {
            // create a new instance of a gameObject by duplicating an existing one (shot assigned in inspector)
            shot = Instantiate(shot, shotSpawn.position, shotSpawn.rotation);
        }
        // Damage is set on every shot, so a reused bolt deals the turret's current attack power.
        DestroyByContact dbc = shot.GetComponent<DestroyByContact>();
        dbc.damageAmount = attackPower;

        Seeker seeker = shot.GetComponent<Seeker>();
        if (seeker != null) {
            seeker.SetTarget(target);
        }

        PlayClip(shotClip);
    }

    public override void SetLevelTo(StructureUpgrade su) {
        base.SetLevelTo(su);

        if (su != null && su.level == "3B") {
            // Pointing shot at the 3B prefab makes the next Fire create a fresh bolt.
            shot = bolt3b;
        }
    }
}
