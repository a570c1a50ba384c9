/*
 * Hides its GameObject during Awake, whatever showOnDevBuild is set to.
 */
using UnityEngine;

// Deactivates this object on Awake
public class EditorOnly : MonoBehaviour
{
	public bool showOnDevBuild;

	// Use this for initialization
	void Awake () 
	{		
		gameObject.SetActive(false);
	}
}
