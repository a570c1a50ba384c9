/*
 * The build timer shown over a structure under construction: the time left as text and a bar
 * filling from 0 to 1 over the build time. StructureClass moves it to the structure's screen point
 * every frame and calls RefreshBuildingGroup, which lifts it above the structure, shrinks it when
 * the camera zooms out, hides it during simulations and reports when the build is complete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildingGroup : MonoBehaviour {

	[AlertIfNull] public Text timeText;
	[AlertIfNull] public Image fillImage;
	[ReadOnly] public DateTime completeDate;
	[ReadOnly] public int buildTimeMinutes;

	public void InitBuildGroup(DateTime completeUtc, int buildTimeMinutes) {
		completeDate = completeUtc;
		this.buildTimeMinutes = buildTimeMinutes;
	}

	public bool RefreshBuildingGroup(Vector2 prefabSizeDelta, float offset, bool notSimulationMode) {
		TimeSpan left = completeDate - DateTime.UtcNow;
		gameObject.SetActive (notSimulationMode);
		float scale = offset > 0 ? Mathf.Min (1f, 2f / offset) : 1f;
		transform.localScale = new Vector3 (scale, scale, 1f);
		transform.position += new Vector3 (0, prefabSizeDelta.y * scale / 2f, 0);
		if (timeText != null) {
			timeText.text = Utils.FormatSecondsToTimeRemaining (left);
		}
		if (fillImage != null) {
			fillImage.fillAmount = buildTimeMinutes > 0 ? Mathf.Clamp01 (1f - (float)left.TotalMinutes / buildTimeMinutes) : 1f;
		}
		return left.TotalSeconds <= 0;
	}
}
