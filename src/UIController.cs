/*
 * The UI hub on the object tagged "UiController": holds every panel, HUD group and button the
 * other scripts reach, runs the tutorial through its TutorialManager, shows dialogs and tooltips,
 * keeps the HUD counters and enemy spawn buttons current, and ends an attack in
 * ShowSimulationCompleteDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIController : MonoBehaviour {
	[AlertIfNull]
	public GameController gameController;
	[HideInInspector]
	public TutorialManager tutorialManager;

	[AlertIfNull]
	public DialogPanel dialogPanel;
	[AlertIfNull]
	public GameObject toolTipPanel;
	[AlertIfNull]
	public Text toolTipText;

	[AlertIfNull]
	public EndSimulationManager endSimulationManager;
	[AlertIfNull]
	public MapUIManager mapUIManager;
	[AlertIfNull]
	public SimulateUIManager simulateUIManager;
	[AlertIfNull]
	public ProgramSimulationManager programSimulationManager;
	[AlertIfNull]
	public CloakManager cloakManager;
	[AlertIfNull]
	public WorldMapManager worldMapManager;
	[AlertIfNull]
	public NovisShopManager novisShopManager;
	[AlertIfNull]
	public SettingsPanelManager settingsPanelManager;
	[AlertIfNull]
	public TriviaManager triviaManager;
	[AlertIfNull]
	public ModalPanelGenerator modalPanelGenerator;
	[AlertIfNull]
	public StructureMenuManager structureMenuManager;
	[AlertIfNull]
	public StructureInfoPanelManager structureInfoPanelManager;
	[AlertIfNull]
	public DamageMarkerGenerator damageMarkerGenerator;
	[AlertIfNull]
	public MoreSparqsManager moreSparqsManager;
	[AlertIfNull]
	public LoginPanelManager loginPanelManager;
	[AlertIfNull]
	public FrenemyPanelManager frenemyPanelManager;
	[AlertIfNull]
	public PurgoUIManager purgoUIManager;
	[AlertIfNull]
	public SystemLogsPanel systemLogsPanel;

	[AlertIfNull]
	public GameObject buildUI, dragHud, titleLoadingPanel, healthBarsContainer, buildingGroupPrefab;
	[AlertIfNull]
	public GameObject energyGroup, sparqsGroup, creditsGroup, upperRightGroup, microGridsGroup;
	[AlertIfNull]
	public Button buildButton, simulateButton, systemLogsButton, quickLoginButton, worldMapButton, novisShopButton;
	[AlertIfNull]
	public Image loadingBarImage, hexBackgroundImage;
	[AlertIfNull]
	public Text networkCountText, defenseBadgeText;

	[AlertIfNull]
	public GameObject enemySpawnButtonPrefab;
	[AlertIfNull]
	public Transform enemySpawnPanel;
	public Dictionary<string, EnemySpawnButton> enemySpawnButtonDictionary = new Dictionary<string, EnemySpawnButton>();

	private ToolTipObject tutorialToolTip;
	private bool showingTutorialToolTip, simulationUiSet;

	void Awake(){
		tutorialManager = new TutorialManager();
		tutorialManager.uiController = this;
	}

	void Update(){
		//An attack is being set up: the spawn buttons and the enemies used start from what is loaded now
		if(gameController.simulationMode && !simulationUiSet){
			simulationUiSet = true;
			RefreshEnemySpawnPanel();
			gameController.enemiesUsedDictionary.Clear();
			foreach(EnemyOption eo in gameController.enemyOptionManager.dictionary.Values){
				if(eo.amountLoaded > 0){
					gameController.enemiesUsedDictionary[eo.type] = new EnemiesUsedDTO{ type = eo.type, level = eo.level, numLoaded = eo.amountLoaded };
				}
			}
			foreach(string type in gameController.enemiesUsedDictionary.Keys){
				gameController.SwitchEnemyToSpawn(type); //a drop needs a chosen troop: the first loaded one
				break;
			}
		}
	}

	public void InitDialogPanel(IList<DialogObject> dialogSet){
		dialogPanel.gameObject.SetActive(true);
		dialogPanel.InitPanel(dialogSet);
	}

	public void LaunchToolTip(ToolTipObject tto){
		tutorialToolTip = tto;
		ShowToolTip(tto.text, tto.position, tto.size, -1f);
		showingTutorialToolTip = true;
	}

	public void LaunchToolTip(string text, float x = 0f, float y = 0f, float width = 200f, float height = 100f, float duration = -1f){
		ShowToolTip(text, new Vector3(x, y, 0f), new Vector2(width, height), duration);
	}

	void ShowToolTip(string text, Vector3 position, Vector2 size, float duration){
		CancelInvoke("HideToolTip");
		showingTutorialToolTip = false;
		toolTipText.text = text;
		RectTransform rt = toolTipPanel.GetComponent<RectTransform>();
		rt.localPosition = position;
		rt.sizeDelta = size;
		toolTipPanel.SetActive(true);
		if(duration > 0){
			Invoke("HideToolTip", duration);
		}
	}

	//Timed end or a tap on the tooltip: an open tutorial tooltip comes back, or moves on if nothing else triggers it
	public void HideToolTip(){
		ToolTipObject tto = CurrentTutorialToolTip();
		if(tto == null){
			toolTipPanel.SetActive(false);
		}
		else if(!showingTutorialToolTip){
			LaunchToolTip(tto);
		}
		else if(tto.triggerButton == null && tto.triggerEvent == null){
			tutorialManager.NextToolTip();
		}
	}

	ToolTipObject CurrentTutorialToolTip(){
		if(tutorialToolTip == null || !tutorialManager.CurrentlyInTutorial()){
			return null;
		}
		IList<ToolTipObject> set = tutorialManager.tutorialStepList[0].toolTipSet;
		return (set != null && set.Count > 0 && set[0] == tutorialToolTip) ? tutorialToolTip : null;
	}

	public void AddTutorialPulseFlash(GameObject go, int pulses){
		if(go.GetComponent<PulseFlash>() == null){
			go.AddComponent<PulseFlash>();
		}
	}

	public void SetEnergyGroupInfo(){
		energyGroup.GetComponentInChildren<ResourceGroupManager>(true).SetNewAmount(gameController.energy);
	}

	public void SetCreditsGroupInfo(){
		creditsGroup.GetComponentInChildren<ResourceGroupManager>(true).SetNewAmount(gameController.credits);
	}

	public void SetSparqsGroupInfo(){
		sparqsGroup.GetComponentInChildren<ResourceGroupManager>(true).SetNewAmount(gameController.sparqs);
	}

	public void SetLoadingBar(float amount){
		loadingBarImage.fillAmount = amount;
	}

	public void SetInitializationGameObjectsActive(bool active){
		titleLoadingPanel.SetActive(active);
	}

	public void SetDefenseBadge(int newDefenses){
		defenseBadgeText.text = newDefenses.ToString();
		defenseBadgeText.transform.parent.gameObject.SetActive(newDefenses > 0);
		if(newDefenses > 0 && gameController.cloudServices.AlreadyCompletedDialog("level01") && !gameController.cloudServices.AlreadyCompletedDialog("FirstDefense")){
			tutorialManager.InitTutorial("FirstDefense", "00");
		}
	}

	public void SetupGridUI(string level){
		mapUIManager.ResetStars();
		mapUIManager.SetMapText(level);
		networkCountText.text = "0";
	}

	public void SetupSimulationConfig(){
		programSimulationManager.gameObject.SetActive(true);
		RefreshEnemySpawnPanel();
	}

	//One spawn button per enemy type, shown while any are loaded or queued
	public void RefreshEnemySpawnPanel(){
		foreach(EnemyOption eo in gameController.enemyOptionManager.dictionary.Values){
			EnemySpawnButton esb;
			if(!enemySpawnButtonDictionary.TryGetValue(eo.type, out esb)){
				GameObject go = Instantiate(enemySpawnButtonPrefab);
				go.name = "Spawn " + eo.type;
				go.transform.SetParent(enemySpawnPanel, false);
				esb = go.GetComponent<EnemySpawnButton>();
				esb.InitEnemySpawnPanel(eo.type, eo.level);
				enemySpawnButtonDictionary[eo.type] = esb;
			}
			esb.SetLevel(eo.level);
			esb.SetAmountsText(eo.amountQueued, eo.amountLoaded);
			esb.gameObject.SetActive(eo.amountLoaded + eo.amountQueued > 0);
			GameObject loadPanel = GameObject.Find("Load Panel " + eo.type);
			if(loadPanel != null){
				loadPanel.GetComponent<EnemyLoadPanel>().SetEnemySpawnButton(esb);
			}
		}
		RefreshEnemySpawnButtonsStatus(null);
	}

	public void RefreshEnemySpawnButtonsStatus(string enemyType){
		foreach(KeyValuePair<string, EnemySpawnButton> kvp in enemySpawnButtonDictionary){
			if(gameController.enemyOptionManager.dictionary[kvp.Key].amountLoaded <= 0){
				kvp.Value.DisableButton();
				continue;
			}
			if(!kvp.Value.GetComponent<Button>().enabled){
				kvp.Value.EnableButton();
			}
			if(kvp.Key == enemyType){
				kvp.Value.SelectButton();
			}
			else{
				kvp.Value.UnselectButton();
			}
		}
	}

	public void ShowDragHud(bool show){
		dragHud.SetActive(show);
	}

	public void ResetSimulationUiComponents(){
		simulationUiSet = false;
		endSimulationManager.gameObject.SetActive(false);
		gameController.simulateUI.SetActive(false);
		buildUI.SetActive(true);
		gameController.enemiesUsedDictionary.Clear();
	}

	//The attack is over: results are shown, rewarded and sent
	public void ShowSimulationCompleteDialog(){
		if(endSimulationManager.gameObject.activeSelf){
			return;
		}
		CloudServicesManager cloud = gameController.cloudServices;
		int epoc = Utils.GetSecondsSinceEpoch(DateTime.UtcNow);
		SimulationResultDTO sr = new SimulationResultDTO{
			sim_id = cloud.hashId + cloud.GetDefendingGridZone() + epoc.ToString("D10"),
			epoc_time = epoc,
			simulating_user_id = cloud.hashId,
			simulating_user_name = cloud.GetAlias(),
			defending_user_id = cloud.simGrid.user_id,
			defending_user_name = cloud.GetDefendingGridUsername(),
			percent_grid_destroyed = gameController.gridDestroyedPercent,
			energy_collected = gameController.energyCollected,
			credits_earned = gameController.creditsEarned,
			replay_link = "null",
			timestamp = DateTime.UtcNow,
			enemiesUsed = cloud.EnemiesToDTO()
		};
		endSimulationManager.ShowEndSimulation(sr);
		if(gameController.simulationUnderway){
			gameController.lastSimulationId = sr.sim_id;
			gameController.simulationUnderway = false;
			EveryplayManager.instance.StopRecording();
			gameController.AdjustEnergy(sr.energy_collected);
			gameController.AdjustCredits(sr.credits_earned);
			cloud.OnSimulationComplete(sr);
		}
		if(gameController.endSimulationEvent != null){
			gameController.endSimulationEvent.Invoke(0);
		}
	}
}
