using UnityEngine;
using UnityEngine.UI;

public class NovisShopManager : MonoBehaviour {

	[AlertIfNull]
	public UIController uiController;

	[AlertIfNull]
	public Text statsText;

	[AlertIfNull]
	public Text upgradeInfoText;

	[AlertIfNull]
	public Text costText;

	[AlertIfNull]
	public Button purchaseButton;

	PurgoUpgrade selectedUpgrade;

	void Awake(){
		foreach(PurgoUpgrade pu in GetComponentsInChildren<PurgoUpgrade> (true)){
			PurgoUpgrade upgrade = pu;
			upgrade.mainPanelButton.onClick.AddListener (() => {
				selectedUpgrade = upgrade;
				SetPurgoUpgradeInfo ();
				AudioManager.instance.PlayButtonClickGame ();
			});
		}
		purchaseButton.onClick.AddListener (() => { uiController.gameController.PurchasePurgoUpgrade (selectedUpgrade); });
	}

	void OnEnable(){
		SetPurgoUpgradeInfo ();
	}

	public void SetPurgoUpgradeInfo(){
		PurgoClass purgo = uiController.gameController.purgo;
		if(purgo == null){
			return;
		}
		uiController.cloakManager.SetCloakedDuration (purgo.cloakDuration);
		statsText.text = "Energy Storage " + purgo.energyStorage.ToString ("N0") + "\nBuilder Bots " + purgo.builderBotCount + "\nRecycle Amount " + purgo.recycleAmount.ToString ("P0") + "\nCloak Duration " + purgo.cloakDuration + " Hours";
		purchaseButton.gameObject.SetActive (selectedUpgrade != null && selectedUpgrade.unlocked && !selectedUpgrade.equipped);
		if(selectedUpgrade == null){
			upgradeInfoText.text = "Select an upgrade!";
			costText.text = string.Empty;
			return;
		}
		upgradeInfoText.text = selectedUpgrade.type + " +" + selectedUpgrade.amount + (selectedUpgrade.type == "Recycle Amount" ? "%" : "") + (selectedUpgrade.equipped ? "\nEQUIPPED" : selectedUpgrade.unlocked ? "" : "\nLOCKED");
		costText.text = selectedUpgrade.cost.ToString ("N0");
	}
}
