/*
 * Holds a questionnaire setup; StartQuestions hands that setup and this component to whoever
 * subscribed to OnOpen, and does nothing if nobody did.
 */
using System;
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class ActiveCuestionnaireComponent : MonoBehaviour
{
    public Action<QuestionnarieSetupSO, ActiveCuestionnaireComponent> OnOpen;
    public QuestionnarieSetupSO Questionnarie { get; set; }

    public DialogueSystemTrigger trigger;

    public void StartQuestions()
    {
        OnOpen?.Invoke(Questionnarie, this);
    }
}
