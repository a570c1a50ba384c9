/*
 * Shows one upgrade level of a structure as a tile. InitPanel stores the StructureUpgrade, fills
 * in the cost and sprites, and classifies the level against the structure's current level. That
 * classification sets purchased, showUpgradeButton and the lock overlay, which SetSelected later
 * reads to choose tile colors, so InitPanel must run before SetSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StructureUpgradePanel : MonoBehaviour
{
	public UIController uiController;
	public StructureUpgrade structureUpgrade;
	[HideInInspector]
	public bool unlocked;
	[HideInInspector]
	public bool isCurrentLevel;
	[HideInInspector]
	public bool purchased;
	[HideInInspector]
	public bool blueprint;
	[HideInInspector]
	public bool buildMode;
	[HideInInspector]
	public bool showUpgradeButton;
	[AlertIfNull]
	public Image circleImage;
	[AlertIfNull]
	public Image structOutlineImage;
	[AlertIfNull]
	public Image structColorImage;
	[AlertIfNull]
	public Image selectedImage;
	[AlertIfNull]
	public Button mainPanelButton;
	[AlertIfNull]
	public Text costText;
	[AlertIfNull]
	public GameObject lockPanel;

	/// <summary>
	/// buildMode is stored first because SetCurrentLevelAndUnlocked reads it when deciding whether
	/// level 2 is offered.
	/// </summary>
	public void InitPanel(StructureUpgrade su, string structureLevel, bool blueprint, bool buildMode) {
		this.buildMode = buildMode;
		SetStructureUpgrade (su);
		SetCurrentLevelAndUnlocked (su.level, structureLevel);
		SetBlueprint (blueprint);
		// This clears listeners left from an earlier init, so any click handler must be added
		// after this call.
		mainPanelButton.onClick.RemoveAllListeners();
	}

	public void SetStructureUpgrade(StructureUpgrade structureUpgrade) {
		this.structureUpgrade = structureUpgrade;
		costText.text = structureUpgrade.cost.ToString ();
		// Bamboo fields use the "_high" variant of the level sprite, e.g. level "3A" requests
		// "3A_high". The call with true feeds the outline image and the call with false feeds the
		// color image.
		structOutlineImage.sprite = SpriteSheetManager.instance.GetStructureSprite (structureUpgrade.type, structureUpgrade.level + (structureUpgrade.type == "bambooField" ? "_high" : ""), true, 0);
		structColorImage.sprite = SpriteSheetManager.instance.GetStructureSprite (structureUpgrade.type, structureUpgrade.level + (structureUpgrade.type == "bambooField" ? "_high" : ""), false, 0);
	}

	public void SetUnlocked(bool isUnlocked) {
		unlocked = isUnlocked;
		lockPanel.SetActive(!unlocked);
	}

	public void SetCurrentLevelAndUnlocked(string thisLevel, string structureLevel) {
		isCurrentLevel = thisLevel == structureLevel;

		// Levels compare by first character only, so "3A" and "3B" are both tier 3. With the
		// structure at "2", level "1" counts as owned because "1" < "2". With the structure at
		// "3A", sibling "3B" is neither current nor lower and is not offered below, so it ends up
		// locked.
		if (isCurrentLevel || string.Compare(thisLevel.Substring (0, 1), structureLevel.Substring (0, 1)) < 0) { // existing levels
			showUpgradeButton = false;
			purchased = true;
			SetUnlocked (true);
		}
		else if ((thisLevel == "2" && structureLevel == "1" && !buildMode) || (thisLevel.Substring (0, 1) == "3" && structureLevel == "2")) { // available upgrades
			showUpgradeButton = true;
			purchased = false;
			SetUnlocked (true);
		}
		else { // other unlockables
			showUpgradeButton = false;
			purchased = false;
			SetUnlocked (false);
		}
	}

	public void SetBlueprint(bool blueprintUnlocked) {
		blueprint = blueprintUnlocked;
	}

	/// <summary>
	/// The color priority is selected, then current level, then unlocked (gray circle if owned,
	/// black if not), then locked.
	/// </summary>
	public void SetSelected(bool selected) {
		selectedImage.gameObject.SetActive (selected);

		if (selected) {
			if (structureUpgrade.type == "bambooField")
				structOutlineImage.color = ColorPalette.green;
			else
				structOutlineImage.color = ColorPalette.blue;
			structColorImage.color = ColorPalette.white;
			circleImage.color = ColorPalette.blue;
		}
		else if (isCurrentLevel) {
			structOutlineImage.color = ColorPalette.white;
			structColorImage.color = ColorPalette.white;
			circleImage.color = ColorPalette.white;
		}
		else if (unlocked) {
			structOutlineImage.color = ColorPalette.gray;
			structColorImage.color = ColorPalette.white;
			if (purchased) {
				circleImage.color = ColorPalette.gray;
			}
			else {
				circleImage.color = ColorPalette.black;
			}
		}
		else {
			structOutlineImage.color = ColorPalette.black;
			structColorImage.color = ColorPalette.gray;
			circleImage.color = ColorPalette.black;
		}
	}
}
