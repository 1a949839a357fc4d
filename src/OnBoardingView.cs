using UnityEngine;
using UnityEngine.UI;

public class OnBoardingView : ViewBase
{
    public bool IsOnboardingForMobile => isOnboardingForMobile;
    [Header("Configuration")]
    [SerializeField] private bool isOnboardingForMobile;
    [SerializeField] private bool isTesting;
    
    [Space]
    [SerializeField] private float indicationTime;
    [SerializeField] private RectTransform indicationBg;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private OnBoardingIndication[] indicationItems;
    [SerializeField] private OnBoardingIndication[] indicationItemsForMobile;
    [SerializeField] private Button questionButton;
    
    [Space]
    [Header("Map Instructions")]
    [SerializeField] private SpriteRenderer levelMapImg;
    private LTDescr currentTween;
    private Vector2 initialPosition = new Vector2(-870f, 425f);
    private Vector2 downPosition = new Vector2(-870f, -376);
    
    private void Awake()
    {
        if (!isTesting)
        {
            SetOnboardingPlatform();
        }
    }

    private void SetOnboardingPlatform()
    {
        isOnboardingForMobile = false;
        #if UNITY_ANDROID || UNITY_IOS
        isOnboardingForMobile = true;
        #endif
    }

    public override void Initialize()
    {
        EnableIndication(true);
    }

    public void SetIndication(int value)
    {
        OnBoardingIndication[] indicationItems = isOnboardingForMobile ? indicationItemsForMobile : this.indicationItems;
        
        for (int i = 0; i < indicationItems.Length; i++)
        {
            if (indicationItems[i].IndicationID == value)
            {
                indicationItems[i].Initialize();
            }
            else
            {
                indicationItems[i].Conclude();
            }
        }
    }

    public void EnableQuestionButton(bool value)
    {
        questionButton.interactable = value;
        questionButton.transform.GetChild(0).gameObject.SetActive(value);
    }

    public void EnableIndication(bool value)
    {
        CancelLeanTweens();
        
        if (value)
        {
            indicationBg.gameObject.SetActive(true);
            currentTween = LeanTween.scale(indicationBg, new Vector3(1f, 1f, 1f), indicationTime).
                setIgnoreTimeScale(true).setOnComplete(() =>
                {
                    canvasGroup.blocksRaycasts = true;
                });
        }
        else
        {
            currentTween = LeanTween.scale(indicationBg, Vector3.zero, indicationTime / 2f).setIgnoreTimeScale(true).setOnComplete(() =>
            {
                indicationBg.gameObject.SetActive(false);
                canvasGroup.blocksRaycasts = false;
            });
        }
    }

    public void CloseScreen()
    {
        indicationBg.gameObject.SetActive(false);
        canvasGroup.blocksRaycasts = false;
    }
    
    public void CancelLeanTweens()
    {
        if (currentTween != null)
        {
            LeanTween.cancel(currentTween.id);
            currentTween = null;
        }
    }

    public void ChangeMapColor(bool changeColor)
    {
        if (levelMapImg != null)
        {
            if (changeColor)
            {
                levelMapImg.color = new Color(0.333f, 0.333f, 0.333f);
            }
            else
            {
                levelMapImg.color = Color.white;
            }
        }        
    }

    public void DownBackground(bool isDown)
    {
        CancelLeanTweens();
        if (isDown)
        {
            LeanTween.delayedCall(1.4f, () =>
            {
                indicationBg.transform.localPosition = downPosition;
            }).setIgnoreTimeScale(true);
        }
        else
        {
            LeanTween.delayedCall(1.4f, () =>
            {
                indicationBg.transform.localPosition = initialPosition;
            }).setIgnoreTimeScale(true);   
        }
    }

    public override void Disable()
    {
        EnableIndication(false);
    }
}
