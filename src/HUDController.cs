/*
 * Passes time, day/night and coin updates to the HUD view, and reinitializes the view every time
 * it is enabled. The isOrc flag picks which coin counter receives the amount string.
 */
using UnityEngine;

public class HUDController : ControllerBase
{
    [SerializeField] private HUDView hudView;
    
    public override void OnEnable()
    {
        hudView.Initialize();
    }

    public override void OnDisable()
    {
        
    }
    
    public void UpdateTime(string newTime)
    {
        hudView.SetTime(newTime);
    }

    public void UpdateIconDayOrNight(TimeOfDay timeOfDay)
    {
        hudView.SetDayOrNight(timeOfDay);
    }

    public void UpdateCoin(string amount, bool isOrc)
    {
        if (isOrc)
            hudView.SetOrcCoins(amount);
        else
            hudView.SetCoins(amount);
    }

}
