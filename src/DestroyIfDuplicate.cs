/*
 * Destroys this object on Awake when a lookup by its name finds a different object, so one copy is
 * kept.
 */
using UnityEngine;

public class DestroyIfDuplicate : MonoBehaviour
{
	void Awake()
	{
		Debug.Log (gameObject.GetInstanceID());
		Debug.Log(GameObject.Find(name).GetInstanceID());
		
		if (gameObject.GetInstanceID() != GameObject.Find(name).GetInstanceID())
		{
			Debug.LogWarning("Destroying");
			Destroy(gameObject);
		}
	}
}
