/*
 * Runs the Purgo panel: the sync status indicators and their tooltip, the settings button, and two
 * builder bot progress masks. Awake wires the buttons and primes the frame counter. Update
 * refreshes the masks whenever the counter passes refreshThreshold. SetSyncingStatus stores the
 * status that ShowToolTip uses to choose between a login prompt and a tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurgoUIManager: MonoBehaviour {

	[AlertIfNull]
	public UIController uiController;

	[AlertIfNull]
	public Text purgoName;

	[AlertIfNull]
	public Text syncErrorText;

	[AlertIfNull]
	public Text syncingText;

	[AlertIfNull]
	public Text syncCompleteText;

	[AlertIfNull]
	public Text noProfileText;

	[AlertIfNull]
	public Button syncButton;

	[AlertIfNull]
	public Button settingsButton;

	[AlertIfNull]
	public Image builderBotMaskImage0;

	[AlertIfNull]
	public Image builderBotMaskImage1;

	[AlertIfNull]
	public Image builderBotIconImage0;

	[AlertIfNull]
	public Image builderBotIconImage1;

	string toolTipText;
	int refreshCount;
	/// <summary>
	/// Starting as "na" means that, until a sync status arrives, the sync button opens the login
	/// prompt.
	/// </summary>
	string status = "na";
	int refreshThreshold = 15;


	void Awake(){

		syncButton.onClick.AddListener(() => { 
			ShowToolTip (); 
		});

		settingsButton.onClick.AddListener(() => { 
			uiController.settingsPanelManager.Init(true);
			AudioManager.instance.PlayBuildStructureBegin();
		});

		// Starting at 5, the first refresh happens on the 11th Update (5+11=16>15) rather than the
		// 16th.
		refreshCount = refreshThreshold - 10;

	}

	void Update(){
		refreshCount++;
		
		// With a threshold of 15, masks refresh once every 16 frames.
		if (refreshCount > refreshThreshold) {
			SetBuilderBotFill ();
			refreshCount = 0;
		}
	}

	public void Init(){
		SetBotsActive ();
		SetPurgoName ();
	}

	public void SetPurgoName(){
		purgoName.text = uiController.gameController.cloudServices.GetAlias();
	}
	
	public void SetSyncingStatus(string syncStatus){

		// All four indicators are hidden first so exactly one ends up visible.
		syncErrorText.gameObject.SetActive (false);
		syncingText.gameObject.SetActive (false);
		syncCompleteText.gameObject.SetActive (false);
		noProfileText.gameObject.SetActive (false);
		
		switch (syncStatus) {
			
		case "error":
			syncErrorText.gameObject.SetActive(true);
			toolTipText = "There was an error saving your progress!";
			break;

		case "started":
			syncingText.gameObject.SetActive(true);
			toolTipText = "Synchronizing progress, please do not turn off";
			break;

		case "complete":
			syncCompleteText.gameObject.SetActive(true);
			toolTipText = "Progess successfully saved";
			break;

		case "na":
			noProfileText.gameObject.SetActive(true);
			toolTipText = "NA";
			break;

		// Unrecognised statuses show the error text and are stored as "unknown", so the tooltip
		// still shows.
		default:
			syncErrorText.gameObject.SetActive(true);
			toolTipText = "Unknown Sync Status";
			syncStatus = "unknown";
			break;
			
		}
		
		status = syncStatus;
	}
	
	public void ShowToolTip(){
		if (status == "na") {
			uiController.modalPanelGenerator.LoginAsk("Not logged in!");
			return;
		}
		
		uiController.LaunchToolTip (toolTipText, 0, 0, 200, 100, -1f);
	}

	public void SetBotsActive(){
		builderBotMaskImage0.transform.parent.gameObject.SetActive (true);
		// The first bot slot is always shown; the second only when builderBotCount is at least 2.
		builderBotMaskImage1.transform.parent.gameObject.SetActive (uiController.gameController.purgo.builderBotCount >= 2);
		SetBuilderBotFill ();
	}

	public void SetBuilderBotFill(){
		if (uiController.gameController.purgo != null && uiController.gameController.purgo.builderBots != null) {
			if (uiController.gameController.purgo.builderBots.Length > 0 && 
			    uiController.gameController.purgo.builderBots [0].isBuilding == true) {
				// Fill is the elapsed fraction: the remaining minutes divided by buildTime,
				// subtracted from 1. With buildTime 60 and 15 minutes left, the fill is
				// 1-0.25=0.75. The lookup key joins structureType and structureLevel.
				builderBotMaskImage0.fillAmount = 1f - ((float)(uiController.gameController.purgo.builderBots[0].completeDate - System.DateTime.UtcNow).TotalMinutes / uiController.gameController.structureUpgradeManger.dictionary [uiController.gameController.purgo.builderBots [0].structureType + uiController.gameController.purgo.builderBots [0].structureLevel].buildTime);
			} else {
				// An idle or missing bot shows a full mask.
				builderBotMaskImage0.fillAmount = 1f;
			}
			
			if (uiController.gameController.purgo.builderBots.Length > 1 && 
			    uiController.gameController.purgo.builderBots [1].isBuilding == true) {
				builderBotMaskImage1.fillAmount = 1f - ((float)(uiController.gameController.purgo.builderBots[1].completeDate - System.DateTime.UtcNow).TotalMinutes / uiController.gameController.structureUpgradeManger.dictionary [uiController.gameController.purgo.builderBots [1].structureType + uiController.gameController.purgo.builderBots [1].structureLevel].buildTime);
			} else {
				builderBotMaskImage1.fillAmount = 1f;
			}
		} else {
			builderBotMaskImage0.fillAmount = 1f;
			builderBotMaskImage1.fillAmount = 1f;
		}
	}

	public void RefreshOnNextUpdate(){
		// The counter is set to 14, so the refresh comes on the second Update after this call, not
		// the first.
		refreshCount = refreshThreshold - 1;
	}
}
