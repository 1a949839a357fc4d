/*
 * Two seconds after start, sets the time scale to zero to pause the game and shows the
 * instructions popup. The close button hides the popup and restores normal time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InstructionsPanel : MonoBehaviour
{
    [SerializeField] private Button closePopUp;
    [SerializeField] private CanvasGroup instructionsPopUp;
    

    void Start()
    {
        closePopUp.onClick.AddListener(CloseIntructions);
        LeanTween.delayedCall(2, () =>
        {
            Time.timeScale = 0;
            instructionsPopUp.alpha = 1f;
        });
    }

    private void CloseIntructions()
    {
        instructionsPopUp.alpha = 0f;
        Time.timeScale = 1;
    }
}
