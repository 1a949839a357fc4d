/*
 * Shows a yes/no question and reports the answer through OnConclude. A pick by button or arrow key
 * takes effect only after a half-second delay, during which further picks are ignored and continue
 * does nothing. After the delay the state becomes WaitForContinue, and the continue button or key
 * closes the popup. Close cancels a pending delayed pick and clears all listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupQuestion : PopupBase
{
    private enum PopupState
    {
        WaitForSelection,
        WaitForContinue
    }

    [Header("UI Components")]
    [SerializeField]
    private TMPro.TMP_Text title;
    [SerializeField]
    private TMPro.TMP_Text description;
    [SerializeField]
    private Button continueBtn;
    [SerializeField]
    private Button affirmativeBtn;
    [SerializeField]
    private Button negativeBtn;
    [SerializeField]
    private KeyCode keyCodeToContinue = KeyCode.Space;
    [SerializeField]
    private KeyCode keyCodeToAffirmative = KeyCode.LeftArrow;
    [SerializeField]
    private KeyCode keyCodeToNegative = KeyCode.RightArrow;

    private AnswerType currentAnswer;
    private PopupState currentState;
    private bool isAnswerLocked;
    /// <summary>
    /// Kept so Close can cancel a delayed answer that has not landed yet.
    /// </summary>
    private LTDescr answerTween;

    public override void Initialize(string title = null, string description = null, string time = null, string optionA = null, string optionB = null, string optionC = null, string optionD = null)
    {
        SetPopupInformation(title, description);

        base.Initialize(title, description, time);
        continueBtn.interactable = false;
        // Both buttons return to Normal so a highlight from the previous question does not carry
        // over.
        affirmativeBtn.GetComponent<Animator>().SetTrigger("Normal");
        negativeBtn.GetComponent<Animator>().SetTrigger("Normal");
    }

    public override void Open()
    {
        base.Open();
        AssignButtonListeners();
        currentState = PopupState.WaitForSelection;
        // Cleared here because a Close during the delay cancels the tween that would otherwise
        // unlock it.
        isAnswerLocked = false;
    }

    private void AssignButtonListeners()
    {
        continueBtn.onClick.AddListener(SetContinue);
        affirmativeBtn.onClick.AddListener(() => SetAnswer(AnswerType.Yes));
        negativeBtn.onClick.AddListener(() => SetAnswer(AnswerType.No));
    }
    private void RemoveButtonListeners()
    {
        continueBtn.onClick.RemoveAllListeners();
        affirmativeBtn.onClick.RemoveAllListeners();
        negativeBtn.onClick.RemoveAllListeners();

    }

    private void SetPopupInformation(string _title, string _description)
    {
        title.text = _title;
        description.text = _description;
    }

    private void SetAnswer(AnswerType answerType)
    {
        // Example: Left at 0 s locks the pick, Right at 0.2 s is dropped here, and at 0.5 s Yes is
        // selected.
        if (isAnswerLocked)
            return;

        isAnswerLocked = true;
        // Dropping back to WaitForSelection makes continue inert during the delay, even if an
        // earlier answer was already showing.
        currentState = PopupState.WaitForSelection;
        answerTween = LeanTween.delayedCall(0.5f, () =>
        {
        isAnswerLocked = false;
        currentAnswer = answerType;
        continueBtn.interactable = true;

        if (answerType == AnswerType.Yes)
        {
            affirmativeBtn.GetComponent<Animator>().SetTrigger("Selected");
            negativeBtn.GetComponent<Animator>().SetTrigger("Normal");
        }
        else if (answerType == AnswerType.No)
        {
            negativeBtn.GetComponent<Animator>().SetTrigger("Selected");
            affirmativeBtn.GetComponent<Animator>().SetTrigger("Normal");

        }
        // Set inside the delayed call, which closing cancels.
        currentState = PopupState.WaitForContinue;

        });
    }

    private void SetContinue()
    {
        if (currentState != PopupState.WaitForContinue)
            return;

        Close();
        // Carries Yes or No; the factory stores it on the question and posts it.
        OnConclude?.Invoke(currentAnswer);
        currentState = PopupState.WaitForSelection;
    }

    public override void Close()
    {
        base.Close();
        // Checked against null because no answer tween exists before the first pick.
        if (answerTween != null) LeanTween.cancel(answerTween.id);
        continueBtn.interactable = false;
        RemoveButtonListeners();
    }

    private void Update()
    {
        if (!isPopOpened)
            return;

        switch (currentState)
        {
            case PopupState.WaitForSelection:
                WaitForSelectionUpdate();
                break;
            case PopupState.WaitForContinue:
                WaitForContinueUpdate();
                break;
        }
    }

    private void WaitForSelectionUpdate()
    {
        if (Input.GetKeyDown(keyCodeToAffirmative))
        {
            SetAnswer(AnswerType.Yes);
        }
        else if (Input.GetKeyDown(keyCodeToNegative))
        {
            SetAnswer(AnswerType.No);
        }
    }

    private void WaitForContinueUpdate()
    {
        if (Input.GetKeyDown(keyCodeToContinue))
        {
            SetContinue();
            // Returning here stops an arrow key in the same frame from starting a new pick after
            // closing.
            return;
        }

        if (Input.GetKeyDown(keyCodeToAffirmative))
        {
            SetAnswer(AnswerType.Yes);
        }
        else if (Input.GetKeyDown(keyCodeToNegative))
        {
            SetAnswer(AnswerType.No);
        }
    }

    public override void OnDisable()
    {
        // Clears the script-added listeners so the next Open does not add a second set.
        RemoveButtonListeners();
    }
}
