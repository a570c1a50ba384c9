/*
 * Linearly fades a Text's CanvasRenderer alpha from full to zero across lifetime seconds after
 * Start, then holds it at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeOverTime : MonoBehaviour {

	public Text text;
	private CanvasRenderer textRend;
	public float lifetime = 1;
	private float startTime;
	
	// Use this for initialization
	void Start () {
		startTime = Time.fixedTime;
		textRend = text.GetComponent<CanvasRenderer> ();
	}

	private float alpha = 1f;
	// Update is called once per frame
	void Update () {
		// With lifetime 2, one second elapsed gives alpha 0.5.
		alpha = (lifetime + startTime - Time.fixedTime) / lifetime;
		if (alpha > 0) {
			textRend.SetAlpha (alpha);
		} else {
			textRend.SetAlpha (0f);
		}
	}
}
