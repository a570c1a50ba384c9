/*
 * Battery structure that stores energy and shows its charge as up to three fill segments, with a
 * separate sprite set per level. StoreEnergy passes energy to the base store, then SetBatteryFill
 * updates percentFull and isCharging and switches the segments. SetImage, HideStructure and
 * ShowStructure toggle the parent of the first fill sprite along with the structure's own state.
 * Level 3B also swaps in a different death explosion.
 */
using UnityEngine;

public class S_Battery : StructureClass {

    [AlertIfNull]
    public GameObject explosion3b;

    [AlertIfNull]
    public SpriteRenderer
        batteryFill1_1,
        batteryFill1_2,
        batteryFill1_3,
        batteryFill2_1,
        batteryFill2_2,
        batteryFill2_3,
        batteryFill2_1_rt,
        batteryFill2_2_rt,
        batteryFill2_3_rt,
        batteryFill3a_1,
        batteryFill3a_2,
        batteryFill3a_3;

    /// <summary>
    /// The last ratio of stored energy to capacity that was applied to the fill sprites.
    /// </summary>
    public float percentFull;
    public bool isCharging;
    [ReadOnly] public float fillScale = 1;

    public override void Awake() {
        base.Awake();
    }

    public override void SetLevelTo(StructureUpgrade su) {
        base.SetLevelTo(su);

        if (su != null) {
            switch (su.level) {
                case "3B":
                    healthScript.deathExplosion = explosion3b;
                    break;
                case "1":
                    attackBuffer = 0.4f;
                    break;
            }
        }
    }

    public override float StoreEnergy(float energy) {
        // Negative input returns 0 stored, before the base store or the fill update runs.
        if (energy < 0) {
            Debug.LogError("wtf?");
            return 0;
        }
        float energyUnstored = base.StoreEnergy(energy);
        SetBatteryFill();
        return energyUnstored;
    }

    public void SetBatteryFill() {
        // isCharging flags any change of the ratio since the last call, in either direction, and
        // clears when the ratio is unchanged.
        if (percentFull != energyInStorage / energyStorageCapacity) {
            isCharging = true;
        } else {
            isCharging = false;
        }
        percentFull = energyInStorage / energyStorageCapacity;
        SetBatteryFillImages();
    }

    public override void SetImage() {
        base.SetImage();

        //set the graphics fill vars here.
        if (broken) {
            batteryFill1_1.transform.parent.gameObject.SetActive(false);
        } else {
            batteryFill1_1.transform.parent.gameObject.SetActive(true);
        }
    }

    public override void HideStructure() {
        base.HideStructure();
        batteryFill1_1.transform.parent.gameObject.SetActive(false);
    }

    public override void ShowStructure() {
        base.ShowStructure();
        batteryFill1_1.transform.parent.gameObject.SetActive(true);
    }

    public override float CollectEnergy() {
        float collectAmount = base.CollectEnergy();
        if (collectAmount > 0) {
            LaunchPickupMarker(Mathf.FloorToInt(collectAmount));
            LaunchPickupFountain(collectAmount);
        }
        return collectAmount;
    }

    public void SetBatteryFillImages() {
        // Segments light above 0.1, 0.5 and 0.8 full, so at 0.6 the first two show. Levels 2 and
        // 3B share the level-2 sprites plus the _rt set, 3A has its own, and every sprite
        // belonging to another level is switched off.
        batteryFill1_1.gameObject.SetActive(structureLevel == "1" && percentFull > 0.1f);
        batteryFill1_2.gameObject.SetActive(structureLevel == "1" && percentFull > 0.5f);
        batteryFill1_3.gameObject.SetActive(structureLevel == "1" && percentFull > 0.8f);
        batteryFill2_1.gameObject.SetActive((structureLevel == "2" || structureLevel == "3B") && percentFull > 0.1f);
        batteryFill2_2.gameObject.SetActive((structureLevel == "2" || structureLevel == "3B") && percentFull > 0.5f);
        batteryFill2_3.gameObject.SetActive((structureLevel == "2" || structureLevel == "3B") && percentFull > 0.8f);
        batteryFill2_1_rt.gameObject.SetActive((structureLevel == "2" || structureLevel == "3B") && percentFull > 0.1f);
        batteryFill2_2_rt.gameObject.SetActive((structureLevel == "2" || structureLevel == "3B") && percentFull > 0.5f);
        batteryFill2_3_rt.gameObject.SetActive((structureLevel == "2" || structureLevel == "3B") && percentFull > 0.8f);
        batteryFill3a_1.gameObject.SetActive(structureLevel == "3A" && percentFull > 0.1f);
        batteryFill3a_2.gameObject.SetActive(structureLevel == "3A" && percentFull > 0.5f);
        batteryFill3a_3.gameObject.SetActive(structureLevel == "3A" && percentFull > 0.8f);
    }
}
