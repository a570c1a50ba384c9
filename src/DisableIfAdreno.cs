/*
 * Deactivates this object on Awake when the graphics device name matches.
 */
using UnityEngine;

public class DisableIfAdreno : MonoBehaviour 
{	
	void Awake()
	{
		if (SystemInfo.graphicsDeviceName.Contains ("Adreno")) {
			gameObject.SetActive(false);
		}
	}
}
