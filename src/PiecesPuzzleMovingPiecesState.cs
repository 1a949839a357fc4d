/*
 * Active play state. On start it builds the board connection map from the current settings, shows
 * the canvas and close button, and starts a countdown ticked in Update. It leaves through
 * OnPuzzleEnded, reached when the board reports completion, a close event arrives, or the timer
 * runs out. That path removes every listener and stops the timer before concluding. nextStates[0]
 * follows a win or a close, and nextStates[1] follows a timeout.
 */
using MoreMountains.Tools;
using UnityEngine;

public class PiecesPuzzleMovingPiecesState : BaseStateBehaviour<PiecesPuzzleEntity>, MMEventListener<UIEvent>, MMEventListener<TimeCounterEvent>
{
    private PiecesPuzzleBoardConnectionHandler _boardConnectionHandler;
    private TimerCounter _timerCounter;
    private float _puzzleTime;
    private bool _isCounting;
    private bool _countTimeEnds;

    private void Update()
    {
        if(_isCounting)
        {
            _timerCounter.UpdateTimer();
        }
    }

    public override void Initialize(PiecesPuzzleEntity entity)
    {
        base.Initialize(entity);

        _timerCounter = new TimerCounter();
    }

    public override void StartState()
    {
        base.StartState();

        // A new handler on each start picks up whichever settings entry is current.
        _boardConnectionHandler = new PiecesPuzzleBoardConnectionHandler(_machineEntity.Settings.GetInitialPosition(), _machineEntity.Settings.GetFinalPosition());

        this.MMEventStartListening<UIEvent>();
        this.MMEventStartListening<TimeCounterEvent>();

        _machineEntity.SetActivePuzzleCanvas(true);
        _boardConnectionHandler.CreateBoardMap(_machineEntity.BoardPiecesCreated);
        _machineEntity.SetActiveCloseButton(true);
        _isCounting = false;
        _countTimeEnds = false;
        _puzzleTime = _machineEntity.Settings.puzzleTime;

        ActionState();
    }

    protected override void ActionState()
    {
        base.ActionState();

        Debug.Log("MovingState Action");

        // Subscribed after the board map exists, and removed in OnPuzzleEnded.
        _boardConnectionHandler.PuzzleCompleted += CheckPuzzleCompleted;
        _timerCounter.StartCounting(_puzzleTime);
        _isCounting = true;
        _machineEntity.SetBoardPiecesActivate(true);
    }

    public override void ConcludeState()
    {
        base.ConcludeState();

        _machineEntity.SetBoardPiecesActivate(false);
        // _countTimeEnds is reset on each start, so index 1 is chosen only when this attempt timed
        // out.
        StateConcludedMethod(nextStates[_countTimeEnds ? 1 : 0]);
    }

    private void RestartPuzzle()
    {
        // Used for both close and timeout: success is cleared and the board is reset before
        // leaving.
        _machineEntity.SetIsSucces(false);
        _boardConnectionHandler.RestartPuzzle();

        OnPuzzleEnded();
    }

    private void CheckPuzzleCompleted()
    {
        _machineEntity.SetIsSucces(true);
        OnPuzzleEnded();
    }

    private void OnPuzzleEnded()
    {
        this.MMEventStopListening<UIEvent>();
        this.MMEventStopListening<TimeCounterEvent>();
        _boardConnectionHandler.PuzzleCompleted -= CheckPuzzleCompleted;
        _machineEntity.SetActiveCloseButton(false);
        _isCounting = false;
        _timerCounter.StopCounting();
        ConcludeState();
    }

    public void OnMMEvent(UIEvent eventType)
    {
        if(eventType.EventType == UIEventTypes.ClosePuzzle)
        {
            RestartPuzzle();
        }
    }

    public void OnMMEvent(TimeCounterEvent eventType)
    {
        // Events from any other TimerCounter instance are ignored.
        if (eventType.EventSender != _timerCounter) return;
        switch (eventType.EventType)
        {
            case TimeCounterTypes.TimerEnded:

                _countTimeEnds = true;
                // A timeout moves to the next settings entry for the following attempt.
                _machineEntity.AddToSelectionBoard();
                ReportPuzzleAction("Riddles", "Lose");
                RestartPuzzle();
                break;

            case TimeCounterTypes.TimerUpdated:

                // With CurrentTime 15 and _puzzleTime 60, the bar fills to 0.75.
                float progressValue = 1f - eventType.CurrentTime / _puzzleTime;
                float currentTime = eventType.CurrentTime;

                Debug.Log($"MovingStateTime: {progressValue}");
                _machineEntity.SetProgressBar(progressValue);
                // The format 00 pads to two digits and rounds, so 7.6 shows as 08.
                _machineEntity.SetProgressText(currentTime.ToString("00"));
                break;
        }
    }

    private void ReportPuzzleAction(string type, string action)
    {

        ActionData actionData = new ActionData()
        {
            type = type,
            action = action,
            scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name,
            save_id = GameDataSaveLoaderController.SaveId
        };
        string actionPayload = JsonUtility.ToJson(actionData);


        ApiManager.Instance.PostRequest(
            endpoint: "actions",
            jsonData: actionPayload,
            callback: null,
            isEpCandidate: true
        );
    }
}
