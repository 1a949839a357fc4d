/*
 * Toggles the SpriteRenderer on the same GameObject on and off at random intervals, using a loop
 * coroutine that runs until the component is disabled, when all its coroutines are stopped.
 */
using System.Collections;
using UnityEngine;

public class BlinkSprite : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        if (spriteRenderer == null)
            spriteRenderer = GetComponent<SpriteRenderer>();
        
        StartCoroutine(Blink());
    }

    private IEnumerator Blink()
    {
        while (true)
        {
            // The float overload of Random.Range picks a delay from 1 to 3 seconds, chosen anew
            // for each toggle.
            float delay = Random.Range(1f, 3f);
            spriteRenderer.enabled = !spriteRenderer.enabled;
            yield return new WaitForSeconds(delay);
        }
    }

    private void OnEnable()
    {
        StartCoroutine(Blink());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
