using UnityEngine;
using UnityEngine.UI;

public class TutorialView : ViewBase {
    [SerializeField] private CanvasGroup backgroundCanvasGroup;
    [SerializeField] private CanvasGroup platformCanvasGroup;
    [SerializeField] private CanvasGroup mobileCanvasGroup;
    [SerializeField] private Button closeBtn;

    private bool _isMobile;
    
    private void Awake()
    {
        Show(false);
    }

    public override void Initialize()
    {
        closeBtn.onClick.AddListener(() =>
        {
            Show(false);
        });
        
        _isMobile = false;
        #if UNITY_ANDROID || UNITY_IOS
        _isMobile = true;
        #endif
    }

    public void Show(bool show)
    {
        if (_isMobile)
        {
            ShowMobileControls(show);
            ShowPlatformsControls(false);
        }
        else
        {
            ShowMobileControls(false);
            ShowPlatformsControls(show);
        }
        ShowBackgroundFrame(show);
        ShowCloseButton(show);
    }

    private void ShowPlatformsControls(bool show)
    {
        if (platformCanvasGroup != null)
        {
            platformCanvasGroup.alpha = (show ? 1 : 0);
            platformCanvasGroup.blocksRaycasts = show;
            platformCanvasGroup.interactable = show;
        }
    }

    private void ShowBackgroundFrame(bool show)
    {
        if (backgroundCanvasGroup != null)
        {
            backgroundCanvasGroup.alpha = (show ? 1 : 0);
            backgroundCanvasGroup.blocksRaycasts = show;
            backgroundCanvasGroup.interactable = show;
        }
    }

    private void ShowMobileControls(bool show)
    {
        if (mobileCanvasGroup != null)
        {
            mobileCanvasGroup.alpha = (show ? 1 : 0);
            mobileCanvasGroup.blocksRaycasts = show;
            mobileCanvasGroup.interactable = show;
        }
    }

    private void ShowCloseButton(bool show)
    {
        if (closeBtn != null)
        {
            closeBtn.gameObject.SetActive(show);
        }
    }

    public override void Disable()
    {
        closeBtn.onClick.RemoveAllListeners();
    }
}
