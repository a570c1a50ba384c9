/*
 * Deals damageAmount when this trigger touches an opposing target: enemy weapons hit structures,
 * and player weapons hit enemies. Awake finds the controller tagged GameController. Each hit
 * spawns the hit effect, shows a number through the controller's damage marker generator, then
 * reduces the target's HealthScript.
 */
using UnityEngine;

public class DamageByContact : MonoBehaviour {
	
	private GameController gameController;
	
	public GameObject hitParticleAnimation;
	[HideInInspector] public float damageAmount;
	
	void Awake(){
		GameObject gameControllerObject = GameObject.FindWithTag ("GameController");
		if (gameControllerObject != null){
			gameController = gameControllerObject.GetComponent<GameController>();
		}
		if (gameController == null){
			Debug.Log("Cannot Find Game Controller");
		}
	


	}
	
	void OnTriggerEnter(Collider other) {
		// && binds tighter than ||, so this tests two tag pairs; any other pairing, such as a
		// weapon touching a structure, does nothing.
		if (tag == "Enemy Weapon" && other.tag == "Structure" || tag == "Weapon" && other.tag == "Enemy"){
			if (hitParticleAnimation != null){
				Instantiate(hitParticleAnimation, transform.position,  transform.rotation);
			}
			if (other.tag == "Structure") {
				HealthScript structureHealth = other.gameObject.GetComponent<HealthScript> ();
				// Dead structures get no marker or damage, though the hit effect above has already
				// spawned; enemies below are hit without this check.
				if (!structureHealth.isDead) {
					gameController.uiController.damageMarkerGenerator.InstantiateNewDamageMarker(transform.position, damageAmount);
					structureHealth.TakeDamage(damageAmount);
				}	
			}
			else if (other.tag == "Enemy") {
				HealthScript enemyHealth = other.gameObject.GetComponent<HealthScript> ();
				gameController.uiController.damageMarkerGenerator.InstantiateNewDamageMarker(transform.position, damageAmount);

				enemyHealth.TakeDamage(damageAmount);
			}
		}
	}
}
