/// <summary>
/// Level 1's dialogue subtitle mode: while a cinematic plays (Lua PlayingCinematic(), which freezes the player and the
/// inputs) subtitles advance on their own; when it stops (CinematicStopped()) they wait for the continue button again.
/// </summary>
public partial class GarsaTo_Dev_Level1
{
    void BuildSubtitles()
    {
        var inputs = Add<GameplayInputController>("GameplayInputController");
        OnGameEvent(inputs.gameObject, "ShowCinematic", inputs.OnDisableAllInputs);
        OnGameEvent(inputs.gameObject, "CloseCinematic", inputs.EnableInput);
    }
}
