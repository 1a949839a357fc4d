/*
 * Sets the fill of the Image on the same object, fetching that Image on first use. With no Image
 * present, the call does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class FishingTimerGauge : MonoBehaviour
{
    private Image _timeIndicator;

    private void GetTimeIndicator()
    {
        if (_timeIndicator == null)
        {
            _timeIndicator = GetComponent<Image>();
        }
    }

    public void SetImageFillAmount(float fillAmount)
    {
        GetTimeIndicator();
        if (_timeIndicator != null)
        {
            _timeIndicator.fillAmount = fillAmount;
        }
    }
}
