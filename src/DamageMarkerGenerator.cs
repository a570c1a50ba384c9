/*
 * Spawns floating damage-number labels inside the UI health bar container, converting world
 * positions to screen points first.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageMarkerGenerator : MonoBehaviour {

	public RectTransform damageMarkerPrefab;
	public GameController gameController;

	public void InstantiateNewDamageMarker(Vector2 screenPosition, float amount) {

		// Amounts under 3 produce no marker; for example, 2.9 is skipped and 3.4 shows as "3"
		// through F0 rounding.
		if (amount >= 3) {
			
			RectTransform damageMarker = Instantiate(damageMarkerPrefab, new Vector2(screenPosition.x,screenPosition.y), Quaternion.identity);
			damageMarker.SetParent(gameController.uiController.healthBarsContainer.transform);
			damageMarker.GetComponent<Text>().text = amount.ToString("F0");

		}

	}

	public void InstantiateNewDamageMarker(Vector3 worldPosition, float amount) {

		// The depth in z is dropped when the point is passed to the Vector2 overload.
		worldPosition= Camera.main.WorldToScreenPoint (worldPosition);

		InstantiateNewDamageMarker(new Vector2(worldPosition.x, worldPosition.y), amount);

	}
}
