/*
 * Ends an object a lifetime in seconds after each enable, by destroying or deactivating it.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour {
	
	public float lifetime;
	public bool actuallyDestroy;
	
	// Use this for initialization
	void OnEnable () {
		if (actuallyDestroy) {
			Destroy (gameObject, lifetime);
		}
		else{
			// This stops a pending deactivation from an earlier enable.
			CancelInvoke ("SetObjectInactive");
			Invoke ("SetObjectInactive", lifetime);
		}

	}

	public void SetObjectInactive(){
		gameObject.SetActive (false);
	}
}
