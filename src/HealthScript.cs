/*
 * Health of a structure or an enemy. TakeDamage lowers currentHealth; at 0 Death runs once: it
 * sets isDead, sets off deathExplosion (with explosionDamage, when set), and then breaks the
 * structure (StructureClass.BreakStructure) or kills the enemy (EnemyClass.OnDeath, then the unit
 * is removed). HealFull restores full health and clears isDead. On Start the HealthbarPrefab bar
 * is copied into the UI health bar container; its fill follows the health, shown while damaged.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthScript : MonoBehaviour {

	// Share of maxHealth healed per second by AutoHeal.
	const float AUTO_HEAL_RATE = 0.01f;

	public float maxHealth;
	public float currentHealth;
	[ReadOnly] public bool isDead;
	public float explosionDamage;
	public GameObject deathExplosion;
	public Image HealthbarPrefab;

	void Start() {
		if (HealthbarPrefab != null) {
			GameObject go = GameObject.FindWithTag ("GameController");
			UIController ui = go != null ? go.GetComponent<GameController> ().uiController : null;
			HealthbarPrefab = Instantiate (HealthbarPrefab, ui != null && ui.healthBarsContainer != null ? ui.healthBarsContainer.transform : null);
			HealthbarPrefab.gameObject.SetActive (false);
		}
	}

	void Update() {
		if (HealthbarPrefab != null && Camera.main != null) {
			bool show = !isDead && maxHealth > 0 && currentHealth < maxHealth;
			HealthbarPrefab.gameObject.SetActive (show);
			HealthbarPrefab.fillAmount = maxHealth > 0 ? currentHealth / maxHealth : 0;
			HealthbarPrefab.transform.position = Camera.main.WorldToScreenPoint (transform.position + new Vector3 (0, 0, 0.6f));
		}
	}

	public void TakeDamage(float amount) {
		if (isDead) {
			return;
		}
		currentHealth -= amount;
		if (currentHealth <= 0) {
			currentHealth = 0;
			Death ();
		}
	}

	public void HealFull() {
		currentHealth = maxHealth;
		isDead = false;
	}

	public void AutoHeal() {
		if (!isDead && currentHealth < maxHealth) {
			currentHealth = Mathf.Min (maxHealth, currentHealth + maxHealth * AUTO_HEAL_RATE * Time.deltaTime);
		}
	}

	public virtual void Death() {
		isDead = true;
		if (deathExplosion != null) {
			GameObject explosion = Instantiate (deathExplosion, transform.position, transform.rotation);
			DamageWithinRadius dwr = explosion.GetComponent<DamageWithinRadius> ();
			if (dwr != null && explosionDamage > 0) {
				dwr.amount = explosionDamage;
			}
			explosion.SetActive (true);
			Destroy (explosion, 3f);
		}
		StructureClass sc = GetComponent<StructureClass> ();
		if (sc != null) {
			sc.BreakStructure ();
		}
		EnemyClass ec = GetComponent<EnemyClass> ();
		if (ec != null) {
			ec.OnDeath ();
			ec.DestroySelf ();
		}
	}
}
