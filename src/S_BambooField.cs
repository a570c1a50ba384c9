/*
 * Energy-storing field whose sprite shows how full it is. Each frame, the ratio of stored energy
 * to capacity picks a low, medium or high growth stage, and the sprite is reloaded only when the
 * stage changes. Collecting energy also launches pickup effects.
 */
using UnityEngine;

public class S_BambooField : StructureClass {

    string growthHeight = "low";

    public override void Awake() {
        base.Awake();
    }

    public override void Update() {
        base.Update();
        DetermineGrowthHeight();
    }

    public override void SetImage() {
        if (broken) {
            brokenSpriteRend.gameObject.SetActive(true);

            baseSpriteOutlineRend.enabled = false;

            if (baseSpriteColorRend != null) {
                baseSpriteColorRend.enabled = false;
            }
        } else {
            brokenSpriteRend.gameObject.SetActive(false);

            // The sprite key joins level and stage, so level "2" at medium growth asks for
            // "2_med".
            baseSpriteOutlineRend.sprite = SpriteSheetManager.instance.GetStructureSprite(structureType, structureLevel + "_" + growthHeight, true);

            baseSpriteOutlineRend.enabled = true;

            if (baseSpriteColorRend != null) {
                baseSpriteColorRend.sprite = SpriteSheetManager.instance.GetStructureSprite(structureType, structureLevel + "_" + growthHeight, false);
                baseSpriteColorRend.enabled = true;
            }
        }
    }

    public void DetermineGrowthHeight() {
        // Above 0.8 is high, above 0.4 is medium, and anything else is low; 50 stored of 100 gives
        // 0.5 and so medium.
        if (energyInStorage / energyStorageCapacity > 0.8f) {
            if (growthHeight != "high") {
                growthHeight = "high";
                SetImage();
            }
        } else if(energyInStorage / energyStorageCapacity > 0.4f) {
            if (growthHeight != "med") {
                growthHeight = "med";
                SetImage();
            }
        } else {
            if (growthHeight != "low") {
                growthHeight = "low";
                SetImage();
            }
        }
    }

    public override float CollectEnergy() {
        float collectAmount = base.CollectEnergy();
        // Effects fire only when something was collected, and the marker shows the amount rounded
        // down, so 12.7 shows 12.
        if (collectAmount > 0) {
            LaunchPickupMarker(Mathf.FloorToInt(collectAmount));
            LaunchPickupFountain(collectAmount);
        }
        return collectAmount;
    }
}
