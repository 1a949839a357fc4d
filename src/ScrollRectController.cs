/*
 * Steps a ScrollRect's vertical position by scrollSpeed on each call, for buttons that scroll up
 * or down; with no ScrollRect assigned, both calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectController : MonoBehaviour
{
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private float scrollSpeed = 0.1f;

    public void ScrollDown()
    {
        if (scrollRect != null)
        {
            // Normalized 1 is the top and 0 the bottom, so scrolling down subtracts; from 0.05
            // with a speed of 0.1, the clamp stops at 0.
            float newPosition = scrollRect.verticalNormalizedPosition - scrollSpeed;
            newPosition = Mathf.Clamp(newPosition, 0f, 1f);
            scrollRect.verticalNormalizedPosition = newPosition;
        }
    }

    public void ScrollUp()
    {
        if (scrollRect != null)
        {
            float newPosition = scrollRect.verticalNormalizedPosition + scrollSpeed;
            newPosition = Mathf.Clamp(newPosition, 0f, 1f);
            scrollRect.verticalNormalizedPosition = newPosition;
        }
    }
}
