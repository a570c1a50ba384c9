/*
 * Restarts the scene after a failure that the game cannot recover from, at most maxRestarts times
 * until the next successful load resets the count; after that it gives up. It survives scene
 * loads so the count is kept; a copy that comes with a reloaded scene removes itself (keep it on its own object).
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class FailRestartManager : MonoBehaviour {

	public static FailRestartManager instance;

	public int maxRestarts = 2;
	[ReadOnly] public int restarts;

	void Awake() {
		if (instance != null && instance != this) {
			Destroy (gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	public void ResetRestarts() {
		restarts = 0;
	}

	public void ReloadSceneAfterFailure(UnityAction onRestarted, UnityAction onGiveUp) {
		if (restarts < maxRestarts) {
			restarts++;
			if (onRestarted != null) {
				onRestarted ();
			}
			SceneManager.LoadScene ("main");
		} else if (onGiveUp != null) {
			onGiveUp ();
		}
	}
}
