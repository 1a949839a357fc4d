/*
 * Shows a four-option question and returns the chosen option through OnConcludeQuestion. Picking
 * an option by button or key moves the popup from WaitForSelection to WaitForContinue. The
 * continue button or key then closes it and reports the answer. Update reads no keys until the
 * base fade-in completes. Listeners are attached on Open and all removed on Close and OnDisable,
 * so each open cycle starts with a fresh set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopupMultipleQuestion : PopupBase
{
    private enum PopupState
    {
        WaitForSelection,
        WaitForContinue
    }

    [Header("UI Components")]
    [SerializeField]
    private TMP_Text title;
    [SerializeField]
    private TMP_Text description;
    [SerializeField]
    private TMP_Text optionA;
    [SerializeField]
    private TMP_Text optionB;
    [SerializeField]
    private TMP_Text optionC;
    [SerializeField]
    private TMP_Text optionD;
    [SerializeField]
    private Button continueBtn;
    [SerializeField]
    private Button optionABtn;
    [SerializeField]
    private Button optionBBtn;
    [SerializeField]
    private Button optionCBtn;
    [SerializeField]
    private Button optionDBtn;
    [SerializeField]
    private KeyCode keyCodeToContinue = KeyCode.Space;
    [SerializeField]
    private KeyCode keyCodeToA = KeyCode.A;
    [SerializeField]
    private KeyCode keyCodeToB = KeyCode.B;
    [SerializeField]
    private KeyCode keyCodeToC = KeyCode.C;
    [SerializeField]
    private KeyCode keyCodeToD = KeyCode.D;

    /// <summary>
    /// Holds the last option picked; SetContinue reads it only after a pick has moved the state to
    /// WaitForContinue.
    /// </summary>
    private MultipleChoiceAnswerType currentAnswer;
    private PopupState currentState;

    public override void Initialize(string title = null, string description = null, string time = null, string optionA = null, string optionB = null, string optionC = null, string optionD = null)
    {
        SetPopupInformation(title, description, optionA, optionB, optionC, optionD);

        base.Initialize(title, description, time);
        // Disabled until an option is chosen, so continue cannot be clicked first.
        continueBtn.interactable = false;
    }

    public override void Open()
    {
        base.Open();
        AssignButtonListeners();
        // Reset here so each new question needs a fresh pick, even when this instance answered a
        // previous one.
        currentState = PopupState.WaitForSelection;
    }

    private void AssignButtonListeners()
    {
        continueBtn.onClick.AddListener(SetContinue);
        // These lambdas cannot be removed one by one, which is why RemoveButtonListeners clears
        // every listener on each button.
        optionABtn.onClick.AddListener(() => SetAnswer(MultipleChoiceAnswerType.A));
        optionBBtn.onClick.AddListener(() => SetAnswer(MultipleChoiceAnswerType.B));
        optionCBtn.onClick.AddListener(() => SetAnswer(MultipleChoiceAnswerType.C));
        optionDBtn.onClick.AddListener(() => SetAnswer(MultipleChoiceAnswerType.D));
    }

    private void RemoveButtonListeners()
    {
        // RemoveAllListeners clears only listeners added from script, not persistent ones set in
        // the Inspector.
        continueBtn.onClick.RemoveAllListeners();
        optionABtn.onClick.RemoveAllListeners();
        optionBBtn.onClick.RemoveAllListeners();
        optionCBtn.onClick.RemoveAllListeners();
        optionDBtn.onClick.RemoveAllListeners();
    }

    private void SetPopupInformation(string _title, string _description, string _optionA, string _optionB, string _optionC, string _optionD)
    {
        title.text = _title;
        description.text = _description;
        optionA.text = _optionA;
        optionB.text = _optionB;
        optionC.text = _optionC;
        optionD.text = _optionD;
    }

    private void SetAnswer(MultipleChoiceAnswerType answerType)
    {
        currentAnswer = answerType;
        continueBtn.interactable = true;
        // Every option is reset to Normal first and only the chosen one gets Selected, so
        // switching from B to D leaves only D highlighted.
        optionABtn.GetComponent<Animator>().SetTrigger("Normal");
        optionBBtn.GetComponent<Animator>().SetTrigger("Normal");
        optionCBtn.GetComponent<Animator>().SetTrigger("Normal");
        optionDBtn.GetComponent<Animator>().SetTrigger("Normal");

        if (answerType == MultipleChoiceAnswerType.A)
        {
            optionABtn.GetComponent<Animator>().SetTrigger("Selected");
        }
        else if (answerType == MultipleChoiceAnswerType.B)
        {
            optionBBtn.GetComponent<Animator>().SetTrigger("Selected");
        }
        else if (answerType == MultipleChoiceAnswerType.C)
        {
            optionCBtn.GetComponent<Animator>().SetTrigger("Selected");
        }
        else if (answerType == MultipleChoiceAnswerType.D)
        {
            optionDBtn.GetComponent<Animator>().SetTrigger("Selected");
        }

        // Picking again while already in WaitForContinue just replaces the answer and keeps this
        // state.
        currentState = PopupState.WaitForContinue;
    }

    private void SetContinue()
    {
        // Ignores continue until an option has been picked.
        if (currentState != PopupState.WaitForContinue)
            return;

        Close();
        // Close only starts the fade-out, so subscribers run while the popup is still fading.
        OnConcludeQuestion?.Invoke(currentAnswer);
        currentState = PopupState.WaitForSelection;
    }

    public override void Close()
    {
        base.Close();
        continueBtn.interactable = false;
        RemoveButtonListeners();
    }

    private void Update()
    {
        // Input is ignored until the fade-in has finished, and again once Close's fade-out
        // completes.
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
        // If several option keys go down in the same frame, the earliest in A, B, C, D order wins.
        if (Input.GetKeyDown(keyCodeToA))
        {
            SetAnswer(MultipleChoiceAnswerType.A);
        }
        else if (Input.GetKeyDown(keyCodeToB))
        {
            SetAnswer(MultipleChoiceAnswerType.B);
        }
        else if (Input.GetKeyDown(keyCodeToC))
        {
            SetAnswer(MultipleChoiceAnswerType.C);
        }
        else if (Input.GetKeyDown(keyCodeToD))
        {
            SetAnswer(MultipleChoiceAnswerType.D);
        }
    }

    private void WaitForContinueUpdate()
    {
        if (Input.GetKeyDown(keyCodeToContinue))
        {
            SetContinue();
        }

        // Option keys stay live here so the player can change the pick before continuing.
        if (Input.GetKeyDown(keyCodeToA))
        {
            SetAnswer(MultipleChoiceAnswerType.A);
        }
        else if (Input.GetKeyDown(keyCodeToB))
        {
            SetAnswer(MultipleChoiceAnswerType.B);
        }
        else if (Input.GetKeyDown(keyCodeToC))
        {
            SetAnswer(MultipleChoiceAnswerType.C);
        }
        else if (Input.GetKeyDown(keyCodeToD))
        {
            SetAnswer(MultipleChoiceAnswerType.D);
        }
    }

    public override void OnDisable()
    {
        // Clearing the script-added listeners here keeps the next Open from adding a second set on
        // top.
        RemoveButtonListeners();
    }
}
