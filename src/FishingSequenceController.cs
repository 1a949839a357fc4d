/*
 * Runs a button-sequence minigame over the waves of a FishingPointSettingsSO. StartSequence resets
 * the asset's flags, stores the completion and success callbacks and starts a coroutine. Each
 * frame, that coroutine reads the expected key for the current wave and step, accepts either a key
 * release or a matching mobile button, and advances the step. When a wave's steps are all done, it
 * reports SequenceCompleted, waits two seconds, marks the wave done, then either starts the next
 * wave or reports success.
 */
using UnityEngine;
using MoreMountains.Tools;
using System;
using System.Collections;

public class FishingSequenceController : MonoBehaviour
{
    public Action SequenceStarted;
    public Action SingleSequenceSuccess;
    
    private Action SequenceCompleted;
    private Action FishingSuccessed;
    
    [Header("Debug")] 
    [MMReadOnly][SerializeField] private FishingStates state;
    [MMReadOnly][SerializeField] private string keyCodeName;
    [MMReadOnly][SerializeField] private int _currentWave;
    [MMReadOnly][SerializeField] private int _sequenceCounter;
    [MMReadOnly][SerializeField] private int _maxSequence;

    private FishingPointSettingsSO _fishingData;
    
    
    [Header("Testing")]
    [SerializeField] private KeyCode _sequenceKey;

    private bool _sequenceStarted;
    private bool _listeningInputCorrect;
    private bool _listeningMobileButtonCorrect;
    
    public int CurrentWave => _currentWave;
    public int CurrentSequence => _sequenceCounter;
    
    private void UpdateState(FishingStates state)
    {
        this.state = state;
    }

    public void StartSequence(FishingPointSettingsSO fishingData, Action SequenceComplete, Action FishingSuccess)
    {
        UpdateState(FishingStates.Starting);
        
        _listeningInputCorrect = false;
        _listeningMobileButtonCorrect = false;
        _fishingData = fishingData;
        _fishingData.RestartSequence();
        FishingSuccessed = FishingSuccess;
        SequenceCompleted = SequenceComplete;
        _currentWave = 0;
        SettingCurrentWave();
    }

    /// <summary>
    /// The press is compared with the key expected at that moment, and the coroutine consumes the
    /// flag on its next pass. A null reference leaves the flag unchanged.
    /// </summary>
    public void FishingMobileButtonPressed(ButtonReferenceSO reference)
    {
        if (reference != null)
        {
            _listeningMobileButtonCorrect = reference.buttonKeyCode == _sequenceKey;   
        }
    }
    
    private void SettingCurrentWave()
    {
        _sequenceCounter = 0;
        // _maxSequence is the number of buttons in the current wave.
        _maxSequence = _fishingData.fishingData[_currentWave].buttonReferences.Count;

        // A coroutine starts only when none is marked running. The flag is cleared when a wave
        // ends, so each wave gets a new coroutine.
        if (!_sequenceStarted)
        {
            _sequenceStarted = true;
            StartCoroutine(SubStartingSequence());   
        }
    }

    IEnumerator SubStartingSequence()
    {
        UpdateState(FishingStates.PrepareFishing);
        
        UpdateState(FishingStates.ReadyToFish);
        
        SequenceStartedMethod();
        
        UpdateState(FishingStates.Fishing);
        
        while (_sequenceStarted)
        {
            // The completion check follows in the same pass as the increment, so SetKeyCode never
            // reads past the last button.
            SetKeyCode();
            
            ListeningInput();
            
            // With 3 buttons, three accepted presses take _sequenceCounter from 0 to 3, which
            // equals _maxSequence and ends the wave.
            if (_listeningInputCorrect || _listeningMobileButtonCorrect)
            {
                _listeningInputCorrect = false;
                _listeningMobileButtonCorrect = false;
                AddToSequenceCounter();
            }
            
            if (MaxSequenceReached())
            {
                _sequenceStarted = false;
                
                SequenceCompleted?.Invoke();
                UpdateState(FishingStates.SequenceCompleted);
                
                // After the wait, NextWave calls StopAllCoroutines from inside this coroutine,
                // which ends it.
                yield return new WaitForSeconds(2);
                NextWave();
            }
            
            yield return null;
        }
    }

    private void ListeningInput()
    {
        _listeningInputCorrect = Input.GetKeyUp(_sequenceKey);
    }
    
    private void NextWave()
    {
        UpdateState(FishingStates.NextSequence);
        // Marks the finished wave in the shared asset. FishingSequenceCompleted counts all the
        // flags, so the round ends once every wave index has been marked.
        _fishingData.SetSingleSequenceCompleted(_currentWave);
        StopAllCoroutines();
        
        // With two waves, the count after wave 0 is 1 < 2, so wave 1 starts. After wave 1 the
        // count is 2, and success fires.
        if (!_fishingData.FishingSequenceCompleted())
        {
            AddToWaveCounter();
            StopAllCoroutines();
            SettingCurrentWave();
        }
        else
        {
            UpdateState(FishingStates.Success);
            FishingSuccessed?.Invoke();
        }
    }
    
    private void AddToWaveCounter()
    {
        _currentWave++;
    }
    
    private void AddToSequenceCounter()
    {
        _sequenceCounter++;
        SingleSequenceSuccessMethod();
    }

    private void SetKeyCode()
    {
        _sequenceKey = _fishingData.fishingData[_currentWave].buttonReferences[_sequenceCounter].buttonKeyCode;
        keyCodeName = _fishingData.fishingData[_currentWave].buttonReferences[_sequenceCounter].buttonName;
    }

    private bool MaxSequenceReached()
    {
        return _sequenceCounter >= _maxSequence;
    }

    /// <summary>
    /// Cancels the round: the running or pending wave stops, and the callbacks are cleared so
    /// nothing reports success after the fail.
    /// </summary>
    public void FishingFailed()
    {
        StopAllCoroutines();
        _sequenceStarted  = false;
        _sequenceCounter = 0;
        _currentWave = 0;
        SequenceCompleted = null;
        FishingSuccessed = null;
        _listeningInputCorrect = false;
        _listeningMobileButtonCorrect = false;
        UpdateState(FishingStates.Failed);
    }

    private void SequenceStartedMethod()
    {
        SequenceStarted?.Invoke();
    }
    
    private void SingleSequenceSuccessMethod()
    {
        SingleSequenceSuccess?.Invoke();
    }
}
