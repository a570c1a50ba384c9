/*
 * Build-placement preview. Init copies a structure's base and turret outline sprites into the
 * preview and remembers its type, and SetCanBuildHere recolours the preview as placement is
 * checked. The first check switches the preview from a pulse effect to a flicker, and this happens
 * once.
 */
using UnityEngine;

public class S_Dragable : MonoBehaviour {
	
	public SpriteRenderer spriteImageRend;
	public SpriteRenderer baseImageRend;
	public SpriteRenderer turretImageRend;
    [HideInInspector]
    public bool isNewStructure;

	[HideInInspector]
	public string shellOfType = string.Empty;

    bool isPulsing = true;

	public void Init(GameObject structureObject, bool isNewStructure) {
		StructureClass sc = structureObject.GetComponent<StructureClass>();
		if (sc != null) {
			baseImageRend.sprite = sc.baseSpriteOutlineRend.sprite;
			if (sc.turretSpriteOutlineRend != null) {
				turretImageRend.sprite = sc.turretSpriteOutlineRend.sprite;
			} else {
				// Structures without a turret hide the preview's turret sprite.
				turretImageRend.enabled = false;
			}
			shellOfType = sc.structureType;
            this.isNewStructure = isNewStructure;
			SetSpriteColor(ColorPalette.white);
		}
	}

	public void SetSpriteColor(Color color) {
        // spriteImageRend gets the colour 70% of the way to black, a darker shade of the base and
        // turret colour.
        spriteImageRend.color = Color.Lerp(color, Color.black, 0.7f);
        baseImageRend.color = color;
		turretImageRend.color = color;
	}

	public void SetCanBuildHere(bool canBuildHere) {
        SwitchPulseToFlicker();
        if (canBuildHere) {
            // Valid spots show green for bambooField previews and blue for all others; invalid
            // spots show red.
            if(shellOfType == "bambooField") {
                SetSpriteColor(ColorPalette.green);
            } else {
                SetSpriteColor(ColorPalette.blue);
            }
		} else {
			SetSpriteColor(ColorPalette.red);
		}
	}

    void SwitchPulseToFlicker() {
        if (isPulsing) {
            NeonPulse np = GetComponentInChildren<NeonPulse>();
            if (np != null) {
                np.enabled = false;
            }
            SpriteFlicker sf = GetComponentInChildren<SpriteFlicker>();
            if (sf != null) {
                sf.enabled = true;
            }
            isPulsing = false;
        }
    }
}
