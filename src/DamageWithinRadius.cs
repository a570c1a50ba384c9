/*
 * Applies one burst of area damage to targets inside this trigger volume, either enemies or
 * structures depending on damageEnemies. Trigger enter and exit keep the list of current targets.
 * On the first Update after enabling in which any trigger has fired, each listed target with a
 * HealthScript shows a marker and takes the amount once.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageWithinRadius : MonoBehaviour {
	public float amount;

	private bool triggersFired;

	private GameController gameController;
	public bool damageEnemies = true;
	private bool firstUpdate = true;

	private List<GameObject> targets = new List<GameObject> ();

	void Awake(){
		GameObject gameControllerObject = GameObject.FindWithTag ("GameController");
		if (gameControllerObject != null){
			gameController = gameControllerObject.GetComponent<GameController>();
		}
		if (gameController == null){
			Debug.Log("Cannot Find Game Controller");
		}
	}

	void OnEnable (){
		firstUpdate = true;
	}
	void OnTriggerEnter(Collider other) {
		// Set for any collider, even one not added as a target, and never cleared, so after a
		// re-enable the burst fires on the first Update.
		triggersFired = true;
		if (!targets.Contains (other.gameObject)) {
			if (other.tag == "Enemy" && damageEnemies) {
				targets.Add (other.gameObject);

			}
			if (other.tag == "Structure" && !damageEnemies) {
				targets.Add (other.gameObject);
			}
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (other.tag == "Enemy" && damageEnemies) {
			targets.Remove(other.gameObject);

		}
		if (other.tag == "Structure" && !damageEnemies) {
			targets.Remove(other.gameObject);
		}
	}

	void Update(){
		// OnEnable resets firstUpdate, so a reactivated object deals its burst again.
		if (firstUpdate && triggersFired) {
			DamageWithinRange();
			firstUpdate = false;	
		}
	}


	void DamageWithinRange(){
		foreach (var target in targets){
			if (target != null){
				HealthScript targetHealth = target.GetComponent<HealthScript>();
				if (targetHealth != null){
					// The health bar's transform position is passed to the screen-space overload
					// as it is, with no conversion from world space.
					gameController.uiController.damageMarkerGenerator.InstantiateNewDamageMarker(new Vector2(targetHealth.HealthbarPrefab.transform.position.x,targetHealth.HealthbarPrefab.transform.position.y), amount);
					targetHealth.TakeDamage(amount);
				}
			}
		}
	}
}
