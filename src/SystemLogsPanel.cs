/*
 * Shows simulation logs under an attack tab and a defense tab. ToggleLogShowing shows
 * "Loading...", colors the tabs and asks cloudServices for that kind of log. ResultsLoaded caches
 * a non-empty list and lays out one LogPanel per result side by side. Opening the panel starts on
 * the defense tab, stores the viewing time and clears the defense badge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SystemLogsPanel : MonoBehaviour
{
	public Button simulationsTab;
	public Button defenseTab;
	public Text infoText;
	public CloudServicesManager cloudServices;
	public GameObject logPanelPrefab;
	public Transform scrollPanelTransform;
	public float panelOffsetX;
	public List<SimulationResultDTO> simAttackResults;
	public List<SimulationResultDTO> simDefenseResults;

	void OnEnable()
	{
		// false selects the defense tab.
		ToggleLogShowing (false);
		UpdateViewedLogTime ();
	}

	void SetupSimulationPanels(bool attack)
	{
		scrollPanelTransform.gameObject.SetActive (true);
		infoText.gameObject.SetActive (false);
		DestroyLogPanels ();
		// This resets the offset so the first panel starts at x = 0; each loop step then adds 210.
		panelOffsetX = 0f;
		if (attack) {
			foreach (SimulationResultDTO sr in simAttackResults) {
				CreateLogPanel(sr, attack);
				panelOffsetX += 210f;
			}
		}
		else {
			foreach (SimulationResultDTO sr in simDefenseResults) {
				CreateLogPanel(sr, attack);
				panelOffsetX += 210f;
			}
		}
	}

	/// <summary>
	/// An empty list leaves the cached results as they were and shows the message instead, while
	/// the scroll panel stays hidden from ToggleLogShowing.
	/// </summary>
	public void ResultsLoaded(List<SimulationResultDTO> simResults, bool attack) {
		if (simResults.Count > 0) {
			if (attack)
				simAttackResults = simResults;
			else
				simDefenseResults = simResults;
			SetupSimulationPanels (attack);
		} else {
			DestroyLogPanels ();
			infoText.gameObject.SetActive (true);
			infoText.text = "No Simulations Found.";
		}
	}

	private void CreateLogPanel(SimulationResultDTO sr, bool attack)
	{
		GameObject go = Instantiate (logPanelPrefab, logPanelPrefab.transform.position, logPanelPrefab.transform.rotation);
		go.transform.SetParent (scrollPanelTransform, false);
		// Each panel is 200 wide and starts 210 after the previous one, leaving a 10-unit gap. For
		// example, the third panel spans 420 to 620.
		go.GetComponent<RectTransform>().offsetMin = new Vector2(panelOffsetX, 0f);
		go.GetComponent<RectTransform>().offsetMax = new Vector2 (panelOffsetX + 200f, 0f);
		LogPanel lp = go.GetComponent<LogPanel> ();
		lp.InitLogPanel (sr,attack);
	}

	private void DestroyLogPanels()
	{
		// Unity defers Destroy to the end of the frame, so old panels still exist while the new
		// ones are created.
		LogPanel[] lpArray = scrollPanelTransform.gameObject.GetComponentsInChildren<LogPanel> ();
		foreach (LogPanel lp in lpArray) {
			Destroy (lp.gameObject);
		}
	}

	public void ToggleLogShowing(bool attack)
	{
		scrollPanelTransform.gameObject.SetActive (false);
		infoText.gameObject.SetActive (true);
		infoText.text = "Loading...";
		if (attack) {
			simulationsTab.GetComponent<Text> ().color = ColorPalette.orange;
			defenseTab.GetComponent<Text> ().color = ColorPalette.gray;
			cloudServices.GetSimulationLog(true);
		}
		else {
			simulationsTab.GetComponent<Text> ().color = ColorPalette.gray;
			defenseTab.GetComponent<Text> ().color = ColorPalette.blue;
			cloudServices.GetSimulationLog(false);
		}
	}

	private void UpdateViewedLogTime() {
		// Stores the current UTC time as seconds since the epoch, syncs player info, then sets the
		// defense badge to 0.
		cloudServices.viewedLogDate = Utils.GetSecondsSinceEpoch (DateTime.UtcNow);
		cloudServices.CloudSyncPlayerInfo (true);
		cloudServices.uiController.SetDefenseBadge (0);
	}
}
