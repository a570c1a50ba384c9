/*
 * Holds the Text label that shows an upgrade's cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeButton : MonoBehaviour {
	public Text costText;
}
