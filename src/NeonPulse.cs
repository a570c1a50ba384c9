/*
 * Pulses the neon glow of a sprite: the SpriteRenderer's alpha swings between minAlpha and 1.
 */
using UnityEngine;

public class NeonPulse : MonoBehaviour {

	public float speed = 1.0f;
	public float minAlpha = 0.3f;

	private SpriteRenderer rend;

	void Start () {
		rend = GetComponent<SpriteRenderer>();
	}

	void Update () {
		if (rend != null) {
			Color c = rend.color;
			c.a = Mathf.Lerp(minAlpha, 1f, Mathf.PingPong(Time.time * speed, 1));
			rend.color = c;
		}
	}
}
