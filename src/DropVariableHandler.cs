/*
 * Tracks a value counting down toward zero and reports each phase through DropValuEvent.
 * StartDropValue arms it, DroppingValue subtracts on each call and reports the new value, and
 * StopDropValue disarms it and reports the end. Calls made before starting or after stopping do
 * nothing.
 */
using System;

[Serializable]
public class DropVariableHandler
{
    protected float _valueToDrop;
    protected bool _dropValueStarted;
    
    public DropVariableHandler(float initialValue)
    {
        _valueToDrop = initialValue;
        _dropValueStarted = false;
    }

    public void StartDropValue(float value)
    {
        // A second start while running is ignored, so the value passed to it is discarded.
        if (!_dropValueStarted)
        {
            _dropValueStarted = true;
            _valueToDrop = value;
            
            StartDropMethod();
        }
    }

    public void DroppingValue(float valueDropping)
    {
        if (_dropValueStarted)
        {
            // The test uses the value before subtracting, so it can go negative once: 0.5 minus 1
            // reports -0.5. The next call clamps it to 0 and reports the end, but the started flag
            // stays set.
            if (_valueToDrop >= 0)
            {
                _valueToDrop = _valueToDrop - valueDropping;
                
                DroppingValueMethod();
            }
            else
            {
                _valueToDrop = 0f;
                
                DropValueEndedMethod();
            }
        }
    }

    public void StopDropValue()
    {
        if (_dropValueStarted)
        {
            _dropValueStarted = false;

            DropValueEndedMethod();
        }
    }

    protected void StartDropMethod()
    {
        DropValuEvent.Trigger(DropValueTypes.DropStarted, _valueToDrop);
    }

    protected void DroppingValueMethod()
    {
        DropValuEvent.Trigger(DropValueTypes.DroppingUpdated, _valueToDrop);
    }

    protected void DropValueEndedMethod()
    {
        DropValuEvent.Trigger(DropValueTypes.DropEnded, _valueToDrop);
    }
}
