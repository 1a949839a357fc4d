/*
 * Cycles sprites through an Image while enabled, one per frameRate seconds of real time, so it
 * keeps running when the time scale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIImageAnimator : MonoBehaviour
{
    [SerializeField] private Sprite[] sprites;
    [SerializeField] private float frameRate = 0.1f;
    private Image imageComponent;
    private int currentFrame = 0;
    private Coroutine animateRoutine;

    private void OnEnable()
    {
        imageComponent = GetComponent<Image>();
        animateRoutine = StartCoroutine(Animate());
    }
    IEnumerator Animate()
    {
        while (true)
        {
            imageComponent.sprite = sprites[currentFrame];
            // currentFrame is kept across disable, so re-enabling resumes where it stopped; with 3
            // sprites the order is 0, 1, 2, 0.
            currentFrame = (currentFrame + 1) % sprites.Length;
            yield return new WaitForSecondsRealtime(frameRate);
        }
    }
    private void OnDisable()
    {
        if (animateRoutine != null)
        {
            StopCoroutine(animateRoutine);
            animateRoutine = null;
        }
    }
}
