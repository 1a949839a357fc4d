/*
 * Wraps an MMCooldown as a countdown that reports its start, each update and its end through
 * TimeCounterEvent, passing the time left and itself. StartCounting subscribes to state changes,
 * resets the cooldown to the given duration and starts it. The owner must then call UpdateTimer to
 * advance it. When the cooldown reaches PauseOnEmpty, the timer unsubscribes, stops and reports
 * the end.
 */
using System;
using MoreMountains.Tools;
using UnityEngine;

[Serializable]
public class TimerCounter
{
    MMCooldown _mmCooldown;

    public TimerCounter()
    {
        // The cooldown is set up with 1 second so it is in a valid state before StartCounting.
        _mmCooldown = new MMCooldown();
        RestartCoolDown(1f);
    }

    private void RestartCoolDown(float timeCounting)
    {
        _mmCooldown.Initialization();
        // Setting both the duration and the time left makes the countdown start full. For example,
        // 5 gives 5 seconds left.
        _mmCooldown.ConsumptionDuration = timeCounting;
        _mmCooldown.CurrentDurationLeft = timeCounting;
        _mmCooldown.Unlimited = false;
        _mmCooldown.CanInterruptRefill = false;
        _mmCooldown.CooldownState = MMCooldown.CooldownStates.Idle;
    }

    public void StartCounting(float timeCount)
    {
        // Each start subscribes once, and StopCounting removes that handler, including when the
        // cooldown ends.
        _mmCooldown.OnStateChange += OnStateChanged;
        RestartCoolDown(timeCount);
        _mmCooldown.Start();
        
        TimerStartedMethod();
    }

    public void UpdateTimer()
    {
        _mmCooldown.Update();
        CurrentTimeMethod();
    }

    public void StopCounting()
    {
        _mmCooldown.OnStateChange -= OnStateChanged;
        _mmCooldown.Stop();
    }

    private void OnStateChanged(MMCooldown.CooldownStates newState)
    {
        if (newState == MMCooldown.CooldownStates.PauseOnEmpty)
        {
            StopCounting();
            TimerEndedMethod();
        }
    }

    private void TimerStartedMethod()
    {
        TimeCounterEvent.Trigger(TimeCounterTypes.TimerStarted, _mmCooldown.CurrentDurationLeft, this);
    }

    private void CurrentTimeMethod()
    {
        TimeCounterEvent.Trigger(TimeCounterTypes.TimerUpdated, _mmCooldown.CurrentDurationLeft, this);
    }

    private void TimerEndedMethod()
    {
        TimeCounterEvent.Trigger(TimeCounterTypes.TimerEnded, _mmCooldown.CurrentDurationLeft, this);
    }
}
