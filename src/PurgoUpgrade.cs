/*
 * Holds one upgrade's data and colours its panel. position indexes the equipped string in
 * PurgoClass. SetEquipped sets blue, or gray and red. SetUnlocked hides the lock overlay and turns
 * the panel white only when the upgrade is unlocked and not equipped. It reads the equipped flag,
 * so SetEquipped must run first, as DetermineEquippedUnlocked does.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurgoUpgrade : MonoBehaviour {
	public string type;
	public int level;
	public int cost;
	public bool unlocked;
	public bool equipped;

	[AlertIfNull()]
	public Image mainPanelImage;

	[AlertIfNull()]
	public Button mainPanelButton;

	[AlertIfNull()]
	public GameObject lockPanel;

	public int amount;
	public int position;

	public void SetUnlocked(bool isUnlocked){
		unlocked = isUnlocked;
		lockPanel.SetActive (!isUnlocked);
		
		// Locked, unequipped upgrades keep the gray and red that SetEquipped set.
		if (equipped == false && unlocked == true) {
			mainPanelImage.color = ColorPalette.white;
			mainPanelButton.image.color = ColorPalette.white;
		} else {
		}
	}

	public void SetEquipped(bool isEquipped){
		equipped = isEquipped;
		
		if (equipped == true) {
			mainPanelImage.color = ColorPalette.blue;
			mainPanelButton.image.color =ColorPalette.blue;			
		} else {
			mainPanelImage.color = ColorPalette.gray;
			mainPanelButton.image.color = ColorPalette.red;
		}
	}
}
