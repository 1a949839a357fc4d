/*
 * Turns a UI pointer click into a FishingButtonPressed callback that carries the configured button
 * reference, after a 0.1 s delay. A flag ignores further clicks until 0.1 s after the callback, so
 * clicks are taken at most about once every 0.2 s.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class SimulateKeyPress : MonoBehaviour, IPointerClickHandler
{
    [Header("Settings")]
    [SerializeField] private ButtonReferenceSO keyToSimulate;
    private bool _buttonPressed;
    public Action<ButtonReferenceSO> FishingButtonPressed;

    
    public void OnPointerClick(PointerEventData eventData)
    {
        OnButtonPressed();
    }

    private void OnButtonPressed()
    {
        if (!_buttonPressed)
        {
            _buttonPressed = true;

            StartCoroutine(SimulateKeyPressCoroutine());
        }

        
    }
    
    private IEnumerator SimulateKeyPressCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        FishingButtonPressedMethod();
        
        yield return new WaitForSeconds(0.1f);
        _buttonPressed = false;
    }


    private void FishingButtonPressedMethod()
    {
        FishingButtonPressed?.Invoke(keyToSimulate);
    }
}
