/*
 * Shows a life count as plain text in one UI Text field; Initialize and Disable do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashProfileView : ViewBase
{
    [SerializeField] private Text healthTxt;

    public override void Initialize() { }

    public override void Disable() { }

    public void SetHealt(int life)
    {
        healthTxt.text = life.ToString();
    }
}
