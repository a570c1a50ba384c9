/*
 * Holds the main camera's neon-glow bloom effect, so settings and panels can switch it on and off.
 * One instance, set in Awake.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {

	public static CameraManager instance;

	[AlertIfNull] public Behaviour fastBloom;

	void Awake() {
		instance = this;
	}
}
