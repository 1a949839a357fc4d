/*
 * Shows the questionnaire intro popup with a title, a description and a time line, and closes it
 * by button click or by a configurable key once the base fade-in has finished. Closing raises
 * OnConclude with AnswerType.None, which the factory treats as the end of the instructions rather
 * than as an answer.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupInstructions : PopupBase
{
    /// <summary>
    /// The {0} placeholder receives the time string passed to Initialize.
    /// </summary>
    public const string TimeDescription = "Toma alrededor de {0} minutos";

    [Header("UI Components")]
    [SerializeField]
    private TMPro.TMP_Text title;
    [SerializeField]
    private TMPro.TMP_Text description;
    [SerializeField]
    private TMPro.TMP_Text time;
    [SerializeField]
    private Button continueBtn;
    [SerializeField]
    private KeyCode keyCodeToContinue = KeyCode.Space;

    private bool waitForSpacebar;

    public override void Initialize(string title = null, string description = null, string time = null, string optionA = null, string optionB = null, string optionC = null, string optionD = null)
    {
        SetPopupInformation(title, description, time);
        base.Initialize(title, description, time);
    }
    public override void Open()
    {
        base.Open();
        // Added on every Open and removed again in Close and OnDisable, so each open cycle holds
        // one listener.
        continueBtn.onClick.AddListener(SetClose);
        waitForSpacebar = true;
    }

    private void SetPopupInformation(string _title, string _description, string _time)
    {
        title.text = _title;
        description.text = _description;
        time.text = string.Format(TimeDescription, _time);
    }

    private void Update()
    {
        if (!isPopOpened)
            return;

        if (waitForSpacebar && Input.GetKeyDown(keyCodeToContinue))
            SetClose();
    }

    private void SetClose()
    {
        // Cleared first so the key check in Update cannot close the popup a second time during the
        // fade-out.
        waitForSpacebar = false;
        Close();
        OnConclude?.Invoke(AnswerType.None);
    }
    public override void Close()
    {
        base.Close();
        continueBtn.onClick.RemoveListener(SetClose);
    }
    public override void OnDisable()
    {
        continueBtn.onClick.RemoveListener(SetClose);
    }
}
