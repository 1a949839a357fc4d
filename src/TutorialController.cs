/*
 * Initializes the tutorial view each time the object is enabled and shows or hides it according to
 * the inspector flag. Disabling the object disables the view.
 */
using MoreMountains.Tools;
using UnityEngine;

public class TutorialController : ControllerBase
{
    [SerializeField]
    private TutorialView tutorialView;

    [SerializeField]
    private bool showTutorial;
    public override void OnEnable()
    {
        tutorialView.Initialize();
        SetEnableTutorial(showTutorial);
    }

    public void SetEnableTutorial(bool enable)
    {
        if (enable)
        {
            tutorialView.Show(true);
        }
        else
        {
            tutorialView.Show(false);
        }
    }

    public override void OnDisable()
    {
        tutorialView.Disable(); 
    }
}
