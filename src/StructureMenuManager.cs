/*
 * Shows a screen-space menu over a selected structure and moves it to the structure's screen
 * position every frame. ShowMenu(sc) hides any open menu, stores the structure and sets up its
 * buttons. After 0.05 s the parameterless ShowMenu makes the menu visible and interactive.
 * HideMenu cancels that pending call and clears the stored structure.
 */
using UnityEngine;
using UnityEngine.UI;

public class StructureMenuManager : MonoBehaviour
{   
	public GameController gameController;
	public CanvasGroup canvasGroup;
	public Button repairAllButton;
	public Button repairButton;
	public Button infoButton;
	public Button collectButton;
	public Button finishBuildButton;
	public Text finishBuildCostText;

	StructureClass sc;
	bool menuVisible;

	void Update()
	{
		UpdatePosition();
	}

	public void ShowMenu(StructureClass sc)
	{
		// Hiding first clears sc, which is why the new structure is stored only afterwards.
		if (menuVisible) { menuVisible = false; HideMenu(); }
		gameObject.SetActive(true);
		this.sc = sc;
		UpdateMenu();
		// Invoke by name calls the parameterless overload below, which is what makes the menu
		// visible.
		Invoke("ShowMenu", 0.05f);
	}

	void ShowMenu()
	{
		if (sc != null) { sc.structureSelectedImage.SetActive(true); }

		menuVisible = true;
		AudioManager.instance.PlayBuildHudOn();

		canvasGroup.alpha = 1.0f;
		canvasGroup.interactable = true;
	}

	public void HideMenu()
	{
		// Cancelling the pending reveal keeps a hide that follows within 0.05 s of ShowMenu from
		// being undone.
		CancelInvoke("ShowMenu");
		if (menuVisible) { AudioManager.instance.PlayBuildHudOff(); }
		menuVisible = false;
		canvasGroup.alpha = 0.0f;
		canvasGroup.interactable = false;
		gameObject.SetActive(false);

		if (sc != null) { sc.structureSelectedImage.SetActive(false); }

		sc = null;
	}

	void UpdateMenu()
	{
		SetUpgradeButton();
		SetInfoButton();
		SetCollectButton();
		SetRepairButton();
		SetRepairAllButton();

		UpdatePosition();
	}

	public void SetUpgradeButton()
	{
		// The finish button appears only while an upgrade is pending; its sparq cost is computed
		// from buildCompletedTime once, when the menu is built.
		if (sc.upgradingTo != string.Empty && sc.upgradingTo != null) {
			finishBuildButton.gameObject.SetActive(true);

			var sparqCost = Utils.CalculateSparqCost(0f, 0, sc.buildCompletedTime);

			// The upgrade completes, the menu hides and a cloud sync runs only when
			// PurchaseWithSparqs returns true.
			var completeUpgrade = new UnityEngine.Events.UnityAction(() => {
				if (gameController.PurchaseWithSparqs(sparqCost)) {
					sc.UpgradeTo(sc.upgradingTo);
					sc.HideMenu();
					gameController.CloudSyncAll();
				}
			});

			try {
				finishBuildButton.GetComponentInChildren<UpgradeButton>().costText.text = sparqCost.ToString();
            }
			catch {
				Debug.LogError("Could not find upgrade button!");
			}
			finishBuildButton.onClick.RemoveAllListeners();
			finishBuildButton.onClick.AddListener(() => {
				AudioManager.instance.PlayButtonClickGame();
				gameController.uiController.modalPanelGenerator.ConfirmUseSparqs("Complete upgrade for " + sc.structureType.ToUpper() + "?", sparqCost, completeUpgrade);
			});
		}
		else {
			finishBuildButton.gameObject.SetActive(false); 
		}
	}

	public void SetInfoButton()
	{
		infoButton.onClick.RemoveAllListeners();
		infoButton.onClick.AddListener(() => { sc.ShowStructureInfo(); });
	}

	public void SetCollectButton()
	{
		// Collect is shown only for structures with storage capacity, and it is enabled only once
		// at least 1 energy is stored.
		collectButton.gameObject.SetActive(sc.energyStorageCapacity > 0);
		collectButton.onClick.RemoveAllListeners();

		if (collectButton.gameObject.activeSelf) {
			if (sc.energyInStorage >= 1f) { EnableButton(collectButton); }
			else { DisableButton(collectButton); }
			collectButton.onClick.AddListener(() => { sc.CollectEnergy(); });
		}
	}

	public void SetRepairButton()
	{
		// NOT FUNCTIONAL
	}

	public void SetRepairAllButton()
	{
		// NOT FUNCTIONAL
	}

	public void DisableButton(Button butt)
	{
		butt.interactable = false;
		// A button without a CanvasGroup logs an error, but its interactable flag has already been
		// set.
		try { butt.GetComponent<CanvasGroup>().alpha = 0.5f; }
		catch { Debug.LogError("Button does not have Canvas Group"); }
	}

	public void EnableButton(Button butt)
	{
		butt.interactable = true;
		try { butt.GetComponent<CanvasGroup>().alpha = 1.0f; }
		catch { Debug.LogError("Button does not have Canvas Group"); }
	}

	void UpdatePosition()
	{
		if (sc != null) { transform.position = Camera.main.WorldToScreenPoint(sc.transform.position); }
	}
}
