/*
 * Connects questionnaire points in the level to the popup factory, giving each point its
 * questionnaire asset. Opening a point freezes the players and runs the questionnaire. When it
 * finishes, the players are unfrozen and the point's trigger fires. Only one point is tracked at a
 * time through currentPoint.
 */
using GallaTix.GarsaTo.Handlers;
using MoreMountains.TopDownEngine;
using System.Collections.Generic;
using UnityEngine;

public class QuestionnaireHandler : MonoBehaviour
{
    [SerializeField]
    private EnemiesManager enemiesManager;
    [SerializeField]
    private PopupFactory popupFactory;
    [SerializeField]
    private List<QuestionnairePoints> points;

    private ActiveCuestionnaireComponent currentPoint;

    private void OnEnable()
    {
        foreach(var point in points)
        {
            point.point.Questionnarie = point.questionnarie;
            point.point.OnOpen += OpenPopup;
        }

    }

    private void OnDisable()
    {
        foreach (var point in points)
        {
            point.point.OnOpen -= OpenPopup;
        }
    }

    private void OpenPopup(QuestionnarieSetupSO questionnarie, ActiveCuestionnaireComponent point)
    {
        PauseCharacter(false);
        currentPoint = point;
        // Subscribed for each run and removed in FinishedQuestionnarie, so the finish handler
        // fires once per run.
        popupFactory.OnFinishQuestionnarie += FinishedQuestionnarie;
        popupFactory.StartQuestionnaire(questionnarie);
    }

    private void FinishedQuestionnarie()
    {
        PauseCharacter(true);
        // Unhooking this point stops it from opening the questionnaire again until the handler is
        // re-enabled.
        currentPoint.OnOpen -= OpenPopup;
        popupFactory.OnFinishQuestionnarie -= FinishedQuestionnarie;
        currentPoint.trigger.OnUse();
    }

    private void PauseCharacter(bool unPause)
    {
        // Both pausing and unpausing run 0.5 s late. Players are left Frozen (Normal on unpause) and Idle
        // here, and CharacterPause toggles.
        LeanTween.delayedCall(.5f, () =>
        {
            foreach (Character player in LevelManager.Instance.Players)
            {
                player.ConditionState.ChangeState(unPause ? CharacterStates.CharacterConditions.Normal : CharacterStates.CharacterConditions.Frozen);
                player.MovementState.ChangeState(CharacterStates.MovementStates.Idle);

                // Only players with a CharacterPause ability are paused or unpaused and notify the
                // enemies manager, once per such player.
                CharacterPause characterPause = player.FindAbility<CharacterPause>();
                if (characterPause != null)
                {
                    if (unPause)
                    {
                        enemiesManager.OnConversationEnded(null);
                        characterPause.UnPauseCharacter();
                    }
                    else
                    {
                        enemiesManager.OnConversationStarted(null);
                        characterPause.PauseCharacter();
                    }
                }
            }
        });
    }


}

[System.Serializable]
public class QuestionnairePoints
{
    /// <summary>
    /// Assigned to the paired point's Questionnarie field in OnEnable.
    /// </summary>
    public QuestionnarieSetupSO questionnarie;
    public ActiveCuestionnaireComponent point;
}
