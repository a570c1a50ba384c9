/*
 * Sets its GameObject active or inactive on Awake from the showOnAndroid flag.
 */
using UnityEngine;

public class PlatformSpecific : MonoBehaviour
{
	public bool showOnAndroid;
	public bool showOnIOS;

	private void Awake()
	{
		gameObject.SetActive(showOnAndroid);
	}
}
