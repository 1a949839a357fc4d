/*
 * Turns fishing events into calls on the FishingUIView on the same object. StartFishing resets the
 * step state, records the wave's button count and time limit, opens the panel and lays out one
 * slot per button reference. Later calls update the gauge, highlight steps and show the closing
 * message. The view is fetched only in the FishingMobileButtons getter, so that getter must be
 * read before any other call, which FishingManager's Awake does.
 */
using UnityEngine;

public class FishingUIController : MonoBehaviour
{
    private FishingUIView fishingUIView;
    private float _maxTimeAmount;
    private int _currentSequence;
    private int _nextSequence;
    private int _buttonReferencesCount;
    
    public SimulateKeyPress[] FishingMobileButtons => GetMobileFishingButtons();

    public void StartFishing(FishingData data)
    {
        RestartSequence();
        _buttonReferencesCount = data.buttonReferences.Count;
        _maxTimeAmount = data.sequenceTime;
        fishingUIView.SetActiveFishingPanel(true);
        fishingUIView.DesactiveSequenceButton();
        fishingUIView.SetSequenceCompleted(false,"");
        
        for (int i = 0; i < _buttonReferencesCount; i++)
        {
            fishingUIView.SetActiveButtonSequence(i , data.buttonReferences[i]);
        }
    }

    public void UpdateTimeGauge(float time)
    {
        // Turns the time left into the remaining share of the gauge. With a 4 s limit, 3 s left
        // gives a fill of 0.75. A limit of zero divides by zero.
        float result = time / _maxTimeAmount;
        fishingUIView.ShowTimeGauge(true);
        fishingUIView.UpdateTimeGauge(result);
    }
    
    /// <summary>
    /// currentSequence is the number of steps done so far: a value of 2 marks slot 1 as pressed and
    /// selects slot 2. The bounds checks skip a slot before 0 or after the last.
    /// </summary>
    public void FishingSingleSequenceSuccess(int currentSequence)
    {
        _currentSequence = currentSequence - 1;
        _nextSequence = currentSequence;
        
        if (_currentSequence >= 0 && _currentSequence < _buttonReferencesCount)
        {
            fishingUIView.FishingSequenceSuccess(_currentSequence);    
        }

        if (_nextSequence >= 0 && _nextSequence < _buttonReferencesCount)
        {
            fishingUIView.NextFishingSequence(_nextSequence);   
        }
    }

    public void FishingSequenceCompleted(string text)
    {
        fishingUIView.ShowTimeGauge(false);
        fishingUIView.DesactiveSequenceButton();
        fishingUIView.SetSequenceCompleted(true, text);
    }

    public void EndFishing()
    {
        fishingUIView.SetActiveFishingPanel(false);
        RestartSequence();
    }

    private void RestartSequence()
    {
        _nextSequence = 0;
        _currentSequence = 0;
        _buttonReferencesCount = 0;
    }
    
    private SimulateKeyPress[] GetMobileFishingButtons()
    {
        if (fishingUIView == null)
        {
            fishingUIView = GetComponent<FishingUIView>();
        }
        return fishingUIView.GetMobileFishingButtons();
    }
}
