/*
 * Shows a rewarded Unity Ads video. When the player watches it to the end the SPARQ reward is
 * paid and "lastViewedAd" is saved, which starts the ad cooldown the More SPARQs panel reads.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsManager : MonoBehaviour {

	public string placementId = "rewardedVideo";

	private GameController gameController;
	private int rewardSparqs;

	void Awake() {
		GameObject go = GameObject.FindWithTag ("GameController");
		if (go != null) {
			gameController = go.GetComponent<GameController> ();
		}
		if (gameController == null) {
			Debug.Log ("Cannot Find Game Controller");
		}
	}

	public void ShowAdPlacement(int rewardSparqs) {
		if (Advertisement.IsReady (placementId)) {
			this.rewardSparqs = rewardSparqs;
			Advertisement.Show (placementId, new ShowOptions { resultCallback = HandleShowResult });
		} else {
			gameController.uiController.modalPanelGenerator.GenericConfirm ("No ads are available right now. Try again later!");
		}
	}

	void HandleShowResult(ShowResult result) {
		switch (result) {
		case ShowResult.Finished:
			gameController.cloudServices.gridDataSet.Put ("lastViewedAd", DateTime.UtcNow.ToString ("O"));
			gameController.AdjustSparqs (rewardSparqs);
			MoreSparqsManager msm = gameController.uiController.moreSparqsManager;
			if (msm != null && msm.isActiveAndEnabled) {
				msm.SetupOptionPanel ("unityAds");
			}
			break;
		case ShowResult.Skipped:
			Debug.Log ("Ad skipped: no reward");
			break;
		case ShowResult.Failed:
			gameController.uiController.modalPanelGenerator.GenericConfirm ("The ad failed to play. Try again later!");
			break;
		}
	}
}
