/*
 * Wraps one investable character, reaching its DialogueActor and minimap icon lazily; the icon is
 * shown or hidden as the player's investments change.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class InvestmentCharacter : MonoBehaviour
{
    private SpriteRenderer _minimapIcon;

    private DialogueActor _investmentActor;
    public DialogueActor InvestmentActor => GetInvestmentActor();


    public void SetActiveMinimapIcon(bool isActive)
    {
        // The icon is the first SpriteRenderer found on this object or its children; when none
        // exists the call does nothing.
        if (GetMinimapIcon()!=null)
        {
            GetMinimapIcon().gameObject.SetActive(isActive);
        }
        
    }


    private DialogueActor GetInvestmentActor() 
    {
        if (_investmentActor==null)
        {
            _investmentActor = GetComponent<DialogueActor>();
        }
        return _investmentActor;
    }
    private SpriteRenderer GetMinimapIcon()
    {
        if (_minimapIcon==null)
        {
            _minimapIcon = GetComponentInChildren<SpriteRenderer>();
        }

        return _minimapIcon;
    }
}
