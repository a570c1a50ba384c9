/*
 * Shows how long our grid stays cloaked, rebuilding the label each frame from cloakedUntil, and
 * explains the cloak in a tooltip when its button is clicked. SetCloakedTime stores a new end
 * time, or ends the cloak at once when resetCloak was set, then asks the GameController to delay
 * its grid sync.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CloakManager : MonoBehaviour {

	[AlertIfNull]
	public UIController uiController;

	[AlertIfNull]
	public Text cloakText;

	[AlertIfNull]
	public Button button;

	public DateTime cloakedUntil = DateTime.MinValue;

	public int cloakDuration;

	//set after an attack of ours: the cloak drops when our grid is next loaded
	public bool resetCloak;

	void Awake(){
		button.onClick.AddListener (() => {
			uiController.LaunchToolTip (cloakText.text + "\nWhile cloaked, no one can attack our grid. A heavily attacked grid cloaks for " + cloakDuration + " hours. Attacking others drops our cloak.", 0f, 0f, 250f, 100f, 4f);
		});
	}

	void Update(){
		TimeSpan left = cloakedUntil - DateTime.UtcNow;
		cloakText.text = left.TotalSeconds > 0 ? "CLOAKED " + Utils.FormatSecondsToTimeRemaining (left) : "NOT CLOAKED";
	}

	public void SetCloakedTime(DateTime cloakedUntilUtc){
		// resetCloak is used by one call only and cleared right after.
		cloakedUntil = resetCloak ? DateTime.UtcNow : cloakedUntilUtc;
		resetCloak = false;
		uiController.gameController.DelayCloudSyncGrid ();
	}

	public void SetCloakedDuration(int hours){
		cloakDuration = hours;
	}
}
