/*
 * Flashes an object to draw the player's eye: the alpha of its UI Graphic (Image, Text) or
 * SpriteRenderer swings between 0.2 and 1. Removing the component restores the full colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class PulseFlash : MonoBehaviour {

	public float speed = 2.0f;

	private Graphic graphic;
	private SpriteRenderer spriteRend;

	void Awake () {
		graphic = GetComponentInChildren<Graphic>();
		spriteRend = GetComponentInChildren<SpriteRenderer>();
	}

	void Update () {
		SetAlpha(Mathf.Lerp(0.2f, 1f, Mathf.PingPong(Time.time * speed, 1)));
	}

	void OnDestroy () {
		SetAlpha(1f);
	}

	void SetAlpha(float a) {
		if (graphic != null) {
			Color c = graphic.color;
			c.a = a;
			graphic.color = c;
		}
		if (spriteRend != null) {
			Color c = spriteRend.color;
			c.a = a;
			spriteRend.color = c;
		}
	}
}
