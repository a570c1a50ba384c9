/*
 * Runs the simulation clock: a scout countdown of scoutSeconds whose end calls BeginSimulation,
 * then an underway countdown of simulationSeconds whose end hides the clock and shows the
 * completion dialog. Update hides it outside simulation mode or while the end-of-simulation panel
 * is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClockManager : MonoBehaviour {

	[AlertIfNull]
	public UIController uiController;

	[AlertIfNull]
	public Text clockText;

	public float scoutSeconds = 30f, simulationSeconds = 180f;

	float timeLeft;
	bool underway;

	void Update(){
		if(!uiController.gameController.simulationMode || uiController.endSimulationManager.gameObject.activeSelf){
			HideClock ();
			return;
		}
		timeLeft -= Time.deltaTime;
		// Seconds round up, so 75.2 left reads "1:16" and "0:00" appears only once time has run
		// out.
		int seconds = Mathf.CeilToInt (Mathf.Max (timeLeft, 0f));
		clockText.text = (underway ? "" : "SCOUT ") + (seconds / 60) + ":" + (seconds % 60).ToString ("00");
		if(timeLeft > 0f){
			return;
		}
		if(underway){
			HideClock ();
			uiController.ShowSimulationCompleteDialog ();
		}
		else{
			uiController.gameController.BeginSimulation ();
		}
	}

	public void HideClock(){
		gameObject.SetActive (false);
	}

	public void StartScoutSimulationTimer(){
		StartTimer (scoutSeconds, false);
	}

	public void StartSimulationUnderwayTimer(){
		StartTimer (simulationSeconds, true);
	}

	void StartTimer(float seconds, bool isUnderway){
		timeLeft = seconds;
		underway = isUnderway;
		gameObject.SetActive (true);
	}
}
