/*
 * Shifts the main texture's horizontal offset by -0.01 × speed each frame, adding 1 once the
 * offset drops below -1.
 */
using UnityEngine;

public class ScrollOffset : MonoBehaviour {

    float offset = 0;
    Material mat;
    public float speed = 1;

    // Update is called once per frame
    void Update() {

        offset -= 0.01f * speed;

        if (offset < -1) {
            offset = offset + 1;
        }

        gameObject.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(offset, 0));

    }
}
