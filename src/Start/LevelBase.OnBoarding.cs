using UnityEngine;

/// <summary>
/// The onboarding tutorial's view, which the levels share: the hint panel (its background scales in and out) holding one
/// hint (OnBoardingIndication) per indication id, of which the view shows the one that a step asks for. Each level adds
/// its controller on the view's object.
/// </summary>
public abstract partial class LevelBase
{
    protected OnBoardingView BuildOnBoardingView(params (int id, string text)[] hints)
    {
        var group = Group("OnBoarding", canvas);
        var view = group.gameObject.AddComponent<OnBoardingView>();
        var background = Object("OnBoardingBackground", group.transform);
        var indications = new OnBoardingIndication[hints.Length];
        for (int i = 0; i < hints.Length; i++)
        {
            var hint = UIText("OnBoardingHint" + hints[i].id, background.transform, hints[i].text);
            indications[i] = hint.gameObject.AddComponent<OnBoardingIndication>();
            Set(indications[i], "indicationID", hints[i].id);
            hint.gameObject.SetActive(false);
        }
        background.SetActive(false);
        Set(view, "indicationTime", 0.3f);
        Set(view, "indicationBg", (RectTransform)background.transform);
        Set(view, "canvasGroup", group);
        Set(view, "indicationItems", indications);
        Set(view, "indicationItemsForMobile", new OnBoardingIndication[0]);
        Set(view, "questionButton", UIButton("OnBoardingQuestionButton", background.transform, "?"));
        return view;
    }
}
