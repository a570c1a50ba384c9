/*
 * Scales the object once at start so its sprite spans size world units; a sprite 2 units wide with
 * size 1 gets an x scale of 0.5.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScaleSprite : MonoBehaviour
{
    public float size = 1.0f;

    void Start()
    {
        Sprite s = GetComponent<SpriteRenderer>().sprite;
        if (s != null) { // Must have a sprite to scale
            Bounds spriteSize = s.bounds;
            transform.localScale = new Vector3((size / spriteSize.size.x), (size / spriteSize.size.y), 1);
        }
    }
}
