using MoreMountains.TopDownEngine;

public partial class GarsaTo_Dev_Level2
{
    /// <summary>The bank's onboarding: its hints (by indication id) and the controller, whose bank step (0) talking to the
    /// banker (Interact) starts, as the scene's UnityEvent does.</summary>
    void BuildOnBoarding()
    {
        var view = BuildOnBoardingView((0, "Pídele un préstamo al banquero"), (2, "Elige una inversión"),
            (3, "Hipotécala para recibir un préstamo"), (4, "¡Listo! Pagarás la hipoteca cada noche"));
        var onBoarding = view.gameObject.AddComponent<OnBoardingLevel2Controller>();
        var talk = npcs.Find("Banquero").gameObject.AddComponent<ButtonActivated>();
        talk.ButtonPromptText = "Hablar";
        talk.OnActivation.AddListener(() => onBoarding.ActivateStep(0));
    }
}
