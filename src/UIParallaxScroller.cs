/*
 * Scrolls each UI element left at scrollSpeed units per second and moves it back to
 * resetPositionX, keeping its y, once it reaches endPositionX.
 */
using UnityEngine;

public class UIParallaxScroller : MonoBehaviour
{
    [SerializeField] private RectTransform[] parallaxObjects; 
    [SerializeField] private float scrollSpeed = 100f; 
    [SerializeField] private float resetPositionX = 1920f;
    [SerializeField] private float endPositionX = -1920f;
    
    void Update()
    {
        float moveAmount = scrollSpeed * Time.deltaTime;

        foreach (var obj in parallaxObjects)
        {
            obj.anchoredPosition -= new Vector2(moveAmount, 0);

            // Example with the defaults: an element starting at 0 reaches -1920 after 19.2 seconds
            // and jumps to 1920.
            if (obj.anchoredPosition.x <= endPositionX)
            {
                obj.anchoredPosition = new Vector2(resetPositionX, obj.anchoredPosition.y);
            }
        }
    }
}
