/*
 * Fades one renderer on this object back and forth between colorA and colorB. Start picks the
 * target once: a Text on the object, else a SpriteRenderer, else a CanvasRenderer in its children.
 * Update then applies the blended colour each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorPulse : MonoBehaviour {

	public Color currentColor;

	public float speed = 1.0f;

	public Color colorA = ColorPalette.blue;
	public Color colorB = ColorPalette.white;

	[ReadOnly] public bool increasing = true;

	[ReadOnly] public SpriteRenderer spriteRend;
	[ReadOnly] public CanvasRenderer rend;
	[ReadOnly] public Text text;

	// Use this for initialization
	void Start () {

		currentColor = colorA;

		text = GetComponent<Text>();
		if (text == null) {
			spriteRend = GetComponent<SpriteRenderer>();
			if (spriteRend == null) {
				rend = GetComponentInChildren<CanvasRenderer>();
				if (rend == null) {
					return;
				}
			}
		}
	}
	
	void Update () {

		if (isActiveAndEnabled) {
			if (rend == null && spriteRend == null && text == null) {
				return;
			}

			// PingPong runs from 0 to 1 and back, so with speed 1 the colour reaches colorB at one
			// second and returns to colorA at two.
			currentColor = Color.Lerp(colorA, colorB, Mathf.PingPong(Time.time * speed, 1));

			if (rend != null) {
				rend.SetColor(currentColor);
			} else if (spriteRend != null) {
				spriteRend.color = currentColor;
			} else if (text != null) {
				text.color = currentColor;
			}
		}
	
	}
}
