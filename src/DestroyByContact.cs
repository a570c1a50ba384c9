/*
 * Handles a projectile striking an opposing target: enemy projectiles hit structures, and player
 * projectiles hit enemies. On a valid hit the projectile deactivates itself, shows a damage
 * marker, damages the target's HealthScript and shows an explosion. Awake registers it in the
 * controller's simProjectiles.
 */
using UnityEngine;

public class DestroyByContact : MonoBehaviour {
	
	private GameController gameController;
	
	public GameObject explosion;
	[HideInInspector] public float damageAmount;

	void Awake () {
		GameObject gameControllerObject = GameObject.FindWithTag ("GameController");
		if (gameControllerObject != null){
			gameController = gameControllerObject.GetComponent<GameController>();
		}
		if (gameController == null){
			Debug.Log("Cannot Find Game Controller");
			return;
		}
		// Registration is skipped when no controller is found, because of the return above.
		gameController.simProjectiles.Add (this);
	}

	void OnTriggerEnter (Collider other){
		if (isActiveAndEnabled){
			if (tag == "Enemy Projectile" && other.tag == "Structure" || tag == "Projectile" && other.tag == "Enemy") {
				//Health Scripts
				HealthScript targetHealth = other.gameObject.GetComponent<HealthScript> ();
				if (other.tag == "Structure") {
					// A hit on a dead structure is ignored, so the projectile stays active and no
					// explosion plays.
					if (!targetHealth.isDead) {
						gameObject.SetActive (false);
						gameController.uiController.damageMarkerGenerator.InstantiateNewDamageMarker(transform.position, damageAmount);
						
						targetHealth.TakeDamage (damageAmount);

					}
					else{
						return;
					}
				}
				else if (other.tag == "Enemy") {
					gameObject.SetActive (false);
					gameController.uiController.damageMarkerGenerator.InstantiateNewDamageMarker(transform.position, damageAmount);
					targetHealth.TakeDamage (damageAmount);


				}
				if (explosion != null) {
					// The first hit instantiates the prefab and stores the copy here, whose name
					// contains "(Clone)"; later hits only move and reactivate that copy.
					if (explosion.gameObject.name.Contains("(Clone)")){
						explosion.transform.position = transform.position;
					}
					else{
						explosion = Instantiate(explosion, transform.position, transform.rotation);
					}
					explosion.gameObject.SetActive (true);
				}
			}

		}
	}

}
