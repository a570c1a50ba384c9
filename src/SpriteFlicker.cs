/*
 * Makes a UI element or sprite flicker by setting its alpha to a random value between minAlpha and
 * maxAlpha. Each new value holds for a random time between minSpeed and maxSpeed seconds. Start
 * prefers a CanvasRenderer on this object or its children, falls back to a SpriteRenderer, and
 * records a starting alpha. A coroutine repeats the change while the component stays enabled.
 */
using UnityEngine;
using System.Collections;

public class SpriteFlicker : MonoBehaviour {

    [HideInInspector] public float alpha;
    [HideInInspector] public SpriteRenderer spriteRend;
    [HideInInspector] public CanvasRenderer rend;

    public float minSpeed = 0.01f;
    public float maxSpeed = 1f;

    public float minAlpha;
    public float maxAlpha = 1f;
    public bool randomStartAlpha;

    public bool disableIfAdreno;
    void Start()
    {
        rend = GetComponentInChildren<CanvasRenderer>();

        if(rend == null)
        {
            spriteRend = GetComponent<SpriteRenderer>();
            if (spriteRend == null)
            {
                return; // cant find a rend or a spriterend, abort
            }
        }

        if(randomStartAlpha)
        {
            alpha = Random.Range(minAlpha, maxAlpha);
        }
        else if(rend)
        {
            alpha = rend.GetAlpha();
        }
        else if(spriteRend)
        {
            alpha = spriteRend.color.a;
        }

        // Unity calls OnEnable before Start, when no renderer is cached yet, so that first call
        // starts nothing; calling it here starts the loop once the renderers are found.
        OnEnable();
    }
    void OnEnable()
    {
        // When flagged, the component disables and removes itself on any GPU whose name contains
        // "Adreno", before starting the loop.
        if (disableIfAdreno && SystemInfo.graphicsDeviceName.Contains("Adreno"))
        {
            this.enabled = false;
            Destroy(this);
            return;
        }

        if (rend || spriteRend)
        {
            StartCoroutine(FlickerLoop());
        }

    }
    IEnumerator FlickerLoop()
    {
        while(this.enabled)
        {
            if(rend)
            {
                rend.SetAlpha(Random.Range(minAlpha, maxAlpha));
            }
            else if(spriteRend)
            {
                spriteRend.color = new Color(spriteRend.color.r, spriteRend.color.g, spriteRend.color.b, Random.Range(minAlpha, maxAlpha));
            }

            // Random.Range with floats includes both ends, so the wait lies between minSpeed and
            // maxSpeed inclusive.
            yield return new WaitForSeconds(Random.Range(minSpeed, maxSpeed));
        }
    }
}
