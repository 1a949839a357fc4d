/*
 * Runs the main menu. Initialize starts a loading screen: a slider, a percentage and a cycling
 * title run while the background slides from x 470 to -470 over loadingTime. When that slide ends,
 * loading stops, OnLoadingCompleted fires, and a chained intro plays: mountains, then the town,
 * then the menu panel and title scale in. Menu and level buttons report only through the public
 * Action fields; the view loads no data or scenes itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Inspector pair of a level button and the scene name that OnSelectLevel receives when the button
/// is clicked.
/// </summary>
[System.Serializable]
public class Levels
{
    public Button LevelButton;
    public string SceneName;
}
public class MainMenuView : ViewBase
{
    public Action OnLoadData;
    public Action OnNewGame;
    public Action<string> OnSelectLevel;
    public Action OnLoadingCompleted;
    public Action OnOpenCredits;

    [Header("Loading Properties")]
    [SerializeField] private RectTransform mainMenuBg;
    [SerializeField] private Slider loadingSlider;
    [SerializeField] private TextMeshProUGUI loadingTitleTxt;
    [SerializeField] private TextMeshProUGUI loadingValueTxt;
    [SerializeField] private float loadingTime;
    [SerializeField] private RectTransform nalaImage;

    [Header("Menu Properties")]
    [SerializeField] private RectTransform[] mountainsImage;
    [SerializeField] private RectTransform townImage;
    [SerializeField] private RectTransform menuImage;
    [SerializeField] private RectTransform gameNameImg;
    [SerializeField] private Button[] menuButtons;
    [SerializeField] private Button selectionButton;

    [Space(20)]
    [SerializeField] private CanvasGroup alert;
    [Space]
    [SerializeField] private List<Levels> levels = new List<Levels>();
    [SerializeField] private CanvasGroup levelsContent;
    [SerializeField] private CanvasGroup startLevelContent;

    [Header("Testing")]
    [SerializeField] private bool selectionLevelTesting;
    [SerializeField] private bool selectionGenderTesting;
    [SerializeField] private BaseElementInteractable selectGenderButton;
    
    private void Awake()
    {
        // Menu buttons are wired only after the save loader reports a load (at once if it already
        // did), so clicks before that do nothing. Each OnLoadGame adds another set of listeners.
        if (GameDataSaveLoaderController.IsGameLoaded) OnLoadGame();
        else GameDataSaveLoaderController.OnLoadGame += OnLoadGame;    
    }

    private void OnDestroy()
    {
        GameDataSaveLoaderController.OnLoadGame -= OnLoadGame;
    }

    /// <summary>
    /// Copying i into index gives each lambda its own value; capturing i directly would make every
    /// button report menuButtons.Length.
    /// </summary>
    private void OnLoadGame()
    {
        for (int i = 0; i < menuButtons.Length; i++)
        {
            int index = i;
            menuButtons[index].onClick.AddListener(() => OnMenuButtonPressed(index));
        }

    }

    /// <summary>
    /// Level listeners are added on each call, so calling Initialize twice without Disable in
    /// between makes every level click fire twice.
    /// </summary>
    public override void Initialize()
    {
        EnableLoading();
        alert.alpha = 0;
        levelsContent.alpha = 1;
        levelsContent.blocksRaycasts = true;
        startLevelContent.alpha = 0;
        startLevelContent.blocksRaycasts = false;
        SetLevelesButtons();
    }

    #region LoadingAnimations
    private void EnableLoading()
    {
        ActivateNalaImage();
        PositionMainMenuBackground();
        InitializeLoadingSlider();
        StartLoadingAnimation();

        // The end of this tween is what triggers OnLoadingComplete, so loadingTime sets both the
        // loading length and when the intro begins.
        LeanTween.moveLocalX(mainMenuBg.gameObject, -470, loadingTime).setOnComplete(OnLoadingComplete);
    }
    private void ActivateNalaImage()
    {
        nalaImage.gameObject.SetActive(true);
    }

    private void PositionMainMenuBackground()
    {
        mainMenuBg.localPosition = new Vector2(470, mainMenuBg.localPosition.y);
    }

    private void InitializeLoadingSlider()
    {
        loadingSlider.gameObject.SetActive(true);
        loadingSlider.value = 0;
    }

    private void StartLoadingAnimation()
    {
        // The title changes every second, whatever loadingTime is; the slider tween runs from 0 to
        // 1 over loadingTime.
        StartCoroutine(UpdateLoadingText(1.0f));
        LeanTween.value(loadingSlider.gameObject, 0, 1f, loadingTime).setOnUpdate(UpdateLoadingSlider);
    }

    private void UpdateLoadingSlider(float value)
    {
        loadingSlider.value = value;
        UpdatePercentageText(value);
    }

    private void UpdatePercentageText(float value)
    {
        // Example: a tween value of 0.456 gives 45.6, which rounds to 46%.
        loadingValueTxt.text = $"{Mathf.RoundToInt(value * 100)}%";
    }

    private IEnumerator UpdateLoadingText(float interval)
    {
        string[] loadingTexts = { "Cargando.", "Cargando..", "Cargando..." };
        int index = 0;
        while (true)
        {
            loadingTitleTxt.text = loadingTexts[index];
            // The modulo wraps the index 0, 1, 2 and back to 0, so the dots grow and then reset.
            index = (index + 1) % loadingTexts.Length;
            yield return new WaitForSeconds(interval);
        }
    }

    private void OnLoadingComplete()
    {
        // This ends the endless title loop, which never exits by itself; it also stops any other
        // coroutine on this component.
        StopAllCoroutines();
        OnLoadingCompleted?.Invoke();
        loadingSlider.gameObject.SetActive(false);
        EnableMenuAnim();
    }
    #endregion

    #region MainMenuAnimations
    private void EnableMenuAnim()
    {
        // The first mountain has no callback; only the end of the second mountain starts the town
        // fade, so mountainsImage needs at least two entries.
        AnimateMountains(mountainsImage[0].gameObject, -515, -828, 1, null);
        AnimateMountains(mountainsImage[1].gameObject, 329, 735, 1, () =>
        {
            AnimateTownImage(() =>
            {
                AnimateMenuAndGameName();
            });
        });
    }

    /// <summary>
    /// Moves to startX over duration, then, after a one-second delay, to endX; with a duration of 1
    /// the whole path takes 3 seconds before onComplete runs.
    /// </summary>
    private void AnimateMountains(GameObject img, float startX, float endX, float duration, Action onComplete = null)
    {
        img.SetActive(true);
        LeanTween.moveLocalX(img, startX, duration).setOnComplete(() =>
        {
            LeanTween.moveLocalX(img, endX, duration).setDelay(1).setOnComplete(onComplete);
        });
    }

    private void AnimateTownImage(Action onComplete)
    {
        // The zero-length alpha tween makes the image transparent before it is activated, so the
        // 1-second fade after the 0.5-second delay starts from nothing.
        LeanTween.alpha(townImage, 0, 0);
        townImage.gameObject.SetActive(true);
        LeanTween.alpha(townImage, 1f, 1f).setDelay(.5f).setOnComplete(onComplete);
    }

    private void AnimateMenuAndGameName()
    {
        // Zero-duration scale tweens collapse both images first, so the panel grows along y and
        // the title pops up from zero size.
        menuImage.LeanScaleY(0, 0);
        gameNameImg.LeanScale(Vector3.zero, 0);

        menuImage.gameObject.SetActive(true);

        menuImage.LeanScaleY(1, .5f).setDelay(0.5f).setOnComplete(() =>
        {
            gameNameImg.LeanScale(new Vector3(1f, 1f, 1f), 0.25f);
            selectionButton.gameObject.SetActive(selectionLevelTesting);
            //Test
            selectGenderButton.gameObject.SetActive(selectionGenderTesting);
            selectGenderButton.SetActive(selectionGenderTesting);
        });
    }
    #endregion
    /// <summary>
    /// Bolds only the hovered button's label and sets all others to normal; each button needs a
    /// TextMeshProUGUI child.
    /// </summary>
    public void OnPointerEnter(int buttonIndex)
    {
        for (int i = 0; i < menuButtons.Length; i++)
        {
            var text = menuButtons[i].GetComponentInChildren<TextMeshProUGUI>();
            text.fontStyle = (i == buttonIndex) ? FontStyles.Bold : FontStyles.Normal;
        }
    }

    public void OnPointerExit()
    {
        for (int i = 0; i < menuButtons.Length; i++)
        {
            var text = menuButtons[i].GetComponentInChildren<TextMeshProUGUI>();
            text.fontStyle = FontStyles.Normal;
        }
    }

    public void SetActiveLoadButton(bool isActive)
    {
        menuButtons[1].gameObject.SetActive(isActive);
    }

    /// <summary>
    /// The order of menuButtons sets the action: 0 is a new game, 1 loads, 2 opens the credits; any
    /// other index does nothing.
    /// </summary>
    private void OnMenuButtonPressed(int buttonIndex)
    {
        switch (buttonIndex)
        {
            case 0:
                SetNewGame();
                break;
            case 1:
                SetLoadData();
                break;
            case 2:
                OnOpenCredits?.Invoke();
                break;
        }
    }

    private void SetLevelesButtons()
    {
        for (int i = 0; i < levels.Count; i++)
        {
            int index = i;
            // A level click reports the level's scene name, then swaps from the level list to the
            // start panel by changing alpha and raycast blocking.
            levels[index].LevelButton.onClick.AddListener(() =>
            {
                OnSelectLevel?.Invoke(levels[index].SceneName);
                levelsContent.alpha = 0;
                levelsContent.blocksRaycasts = false;

                startLevelContent.alpha = 1;
                startLevelContent.blocksRaycasts = true;
            });
        }
    }

    private void SetDisableLevelsButtons()
    {
        for (int i = 0; i < levels.Count; i++)
        {
            levels[i].LevelButton.onClick.RemoveAllListeners();
        }
    }

    private void SetBack()
    {
        levelsContent.alpha = 1;
        levelsContent.blocksRaycasts = true;

        startLevelContent.alpha = 0;
        startLevelContent.blocksRaycasts = false;
    }

    private void SetLoadData()
    {
        OnLoadData?.Invoke();
    }

    private void SetNewGame()
    {
        OnNewGame?.Invoke();
    }

    public void ShowAlert()
    {
        LeanTween.alphaCanvas(alert, 1, .5f);

        // The fade-in takes 0.5 seconds and the fade-out starts at 1 second, so the alert is
        // hidden again at 1.5 seconds; the check skips the fade if the group has been destroyed.
        LeanTween.delayedCall(1, () =>
        {
            if (alert) LeanTween.alphaCanvas(alert, 0, .5f);
        });
    }

    public override void Disable()
    {
        SetDisableLevelsButtons();
    }
}
