/*
 * Controls a minigame tutorial panel made of two parts: an instruction panel that is switched on
 * and off, and a canvas group that fades and slides between local y 0 and one screen height below.
 * Each change is announced through MinigameTutorialEvent. ShowPanel brings the canvas group in and
 * leaves it there. ShowPanelAsPopup brings it in with the instructions, waits, then fades and
 * slides it back out. HidePanelInstant snaps straight to the hidden state without tweens.
 */
using UnityEngine;

public class MinigameUIController : MonoBehaviour
{
    [SerializeField] private GameObject intructionPanel;
    [SerializeField] private CanvasGroup canvasPanel;
    [SerializeField] private float animationDuration = 1.0f;
    [SerializeField] private float displayDuration = 2.0f; 
    
    public void HideInstructionPanel()
    {
        intructionPanel.gameObject.SetActive(false);
        MinigameTutorialEvent.Trigger(MinigameTutorialType.HideInstructions);
    }
    
    public void ShowInstructionPanel()
    {
        intructionPanel.gameObject.SetActive(true);
        MinigameTutorialEvent.Trigger(MinigameTutorialType.ShowInstructions);
    }

    public void ShowPanel()
    {
        canvasPanel.blocksRaycasts = true;
        canvasPanel.interactable = true;
        MinigameTutorialEvent.Trigger(MinigameTutorialType.ShowPanel);
        // The fade and the slide run together over animationDuration seconds with the same easing.
        LeanTween.alphaCanvas(canvasPanel, 1, animationDuration).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.moveLocalY(canvasPanel.gameObject, 0 , animationDuration).setEase(LeanTweenType.easeInOutQuad);
    }
    
    /// <summary>
    /// Raycast blocking and interactivity are not turned on here; they are only turned off once the
    /// fade-out finishes.
    /// </summary>
    public void ShowPanelAsPopup()
    {   
        intructionPanel.SetActive(true);
        MinigameTutorialEvent.Trigger(MinigameTutorialType.ShowInstructions);
        
        LeanTween.alphaCanvas(canvasPanel, 1, animationDuration).setEase(LeanTweenType.easeInOutQuad);

        LeanTween.moveLocalY(canvasPanel.gameObject, 0, animationDuration).setEase(LeanTweenType.easeInOutQuad);

        // The delay counts from the call, not from the end of the fade-in. With the defaults, the
        // panel is fully in at 1 s, starts leaving at 2 s and is gone at 3 s.
        LeanTween.delayedCall(displayDuration, () =>
        {
            LeanTween.alphaCanvas(canvasPanel, 0, animationDuration).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
            {
                intructionPanel.SetActive(false);
                MinigameTutorialEvent.Trigger(MinigameTutorialType.HideInstructions);
                canvasPanel.blocksRaycasts = false;
                canvasPanel.interactable = false;
            });
            // Sliding to -Screen.height matches the resting position that HidePanelInstant sets.
            LeanTween.moveLocalY(canvasPanel.gameObject, -Screen.height, animationDuration).setEase(LeanTweenType.easeInOutQuad);
        });
    }

    public void HidePanelInstant()
    {
        canvasPanel.alpha = 0;
        canvasPanel.blocksRaycasts = false;
        canvasPanel.interactable = false;
        
        // Only y changes; x and z keep their current values.
        canvasPanel.transform.localPosition = new Vector3(
            canvasPanel.transform.localPosition.x,
            -Screen.height,
            canvasPanel.transform.localPosition.z
        );
        MinigameTutorialEvent.Trigger(MinigameTutorialType.HidePanel);
    }
}
