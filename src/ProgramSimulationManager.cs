using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ProgramSimulationManager : MonoBehaviour {

	[AlertIfNull]
	public UIController uiController;

	[AlertIfNull]
	public Dropdown mapDropdown;

	[AlertIfNull]
	public Button startSimulationButton;

	[AlertIfNull]
	public Text zbText;

	[AlertIfNull]
	public Image zbLoadedFillImage, zbQueuedFillImage;

	[AlertIfNull]
	public EnemyLoadPanel gruntEnemyLoadPanel, centurionEnemyLoadPanel, crawlerEnemyLoadPanel, hatcherEnemyLoadPanel;

	void Awake(){
		startSimulationButton.onClick.AddListener (StartSimulation);
		//other map, other opponents
		mapDropdown.onValueChanged.AddListener ((index) => { uiController.gameController.potentialSimulationGridIds.Clear (); });
	}

	void OnEnable(){
		CloudServicesManager cloudServices = uiController.gameController.cloudServices;
		List<string> maps = new List<string> ();
		for(int i = 1; cloudServices.MapIsUnlocked (i.ToString ("00")); i++){
			maps.Add (i.ToString ("00"));
		}
		mapDropdown.ClearOptions ();
		mapDropdown.AddOptions (maps);
		mapDropdown.value = Mathf.Max (0, maps.IndexOf (cloudServices.GetCurrentMap ()));
		mapDropdown.RefreshShownValue ();
		RefreshZbText ();
	}

	void Update(){
		RefreshZbText ();
	}

	EnemyLoadPanel[] LoadPanels(){
		return new EnemyLoadPanel[]{ gruntEnemyLoadPanel, centurionEnemyLoadPanel, crawlerEnemyLoadPanel, hatcherEnemyLoadPanel };
	}

	//EnemyOptionManager finds the load panels by name, so they (and this panel) must be active
	public void SetLoadPanelsActive(){
		gameObject.SetActive (true);
		foreach(EnemyLoadPanel elp in LoadPanels ()){
			elp.gameObject.SetActive (true);
		}
	}

	public void SetLoadPanelBars(){
		foreach(EnemyLoadPanel elp in LoadPanels ()){
			elp.SetBarsFillAmount ();
		}
		gameObject.SetActive (false);
	}

	public void RefreshZbText(){
		PurgoClass purgo = uiController.gameController.purgo;
		if(purgo == null){
			return;
		}
		zbText.text = purgo.zbCurrent + "/" + purgo.zbMax + " ZBs";
		zbLoadedFillImage.fillAmount = (float)purgo.zbLoaded / purgo.zbMax;
		zbQueuedFillImage.fillAmount = (float)purgo.zbCurrent / purgo.zbMax;
		startSimulationButton.interactable = purgo.zbLoaded > 0;
	}

	public void StartSimulation(){
		AudioManager.instance.PlaySimulateButtonPress ();
		gameObject.SetActive (false);
		//the player's structures are still on the map: save what is pending now, not during the attack
		GameController gameController = uiController.gameController;
		if (gameController.IsInvoking ("CloudSyncAll")) {
			gameController.CloudSyncAll ();
		} else if (gameController.IsInvoking ("CloudSyncGrid")) {
			gameController.CloudSyncGrid ();
		}
		gameController.ClearCloudSyncAllDelay ();
		gameController.ClearCloudSyncGridDelay ();
		uiController.gameController.SetupSimulation ();
		uiController.gameController.simulationStartedEvent.Invoke (0);
	}
}
