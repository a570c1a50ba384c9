/*
 * Turns the camera bloom off while this object is enabled and restores the earlier state when it
 * is disabled. Both steps are skipped when there is no CameraManager instance.
 */
using UnityEngine;

public class DisableNeonGlowIfActive : MonoBehaviour 
{	
	bool previousSetting;

	void OnEnable() {
		if (CameraManager.instance != null) {
			previousSetting = CameraManager.instance.fastBloom.enabled;
			CameraManager.instance.fastBloom.enabled = false;
		}
	}

	void OnDisable() {
		if (CameraManager.instance != null) {
			CameraManager.instance.fastBloom.enabled = previousSetting;
		}
	}
}
