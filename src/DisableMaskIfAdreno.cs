/*
 * When the graphics device name matches, turns off this object's Mask, if it has one, so children
 * are no longer clipped.
 */
using UnityEngine;
using UnityEngine.UI;  

public class DisableMaskIfAdreno : MonoBehaviour 
{	
	void Awake()
	{
		if (SystemInfo.graphicsDeviceName.Contains ("Adreno")) {
			Mask mask = gameObject.GetComponent<Mask>();

			if (mask != null) {
				mask.enabled = false;
			}
		}
	}
}
