/*
 * Owns the fishing panel's widgets. Awake hides the FishingSequenceTemplate found among its
 * children and clones it maxButtonTemplates times under templateParent, so at most that many
 * button slots exist. The other methods show, hide and restyle those clones by index. Awake also
 * hides the panel and shows the mobile buttons only when isTesting is set.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class FishingUIView : MonoBehaviour
{
    [Header("Dependencies")] 
    [SerializeField] private Transform templateParent;
    [SerializeField] private Transform fishingPanel;
    [SerializeField] private FishingTimerGauge timeGauge;
    [SerializeField] private Transform mobileFishingButton;

    [Header("Settings")] 
    [SerializeField] private int maxButtonTemplates;

    [Header("TextBoxes")] 
    [SerializeField] private TextMeshProUGUI fishingTitleText;
    [SerializeField] private TextMeshProUGUI fishingDescriptionText;
    [SerializeField] private TextMeshProUGUI fishingSequenceCompletedText;
    [SerializeField]  private bool isTesting;


    private FishingSequenceTemplate _fishingSequenceTemplate;
    private List<FishingSequenceTemplate> _templatesCreated;
    private SimulateKeyPress[] _simulateKeyPress;

    private void Awake()
    {
        // GetComponentInChildren finds only active components by default, so the template must be
        // active when Awake runs; it is hidden right after.
        _fishingSequenceTemplate = GetComponentInChildren<FishingSequenceTemplate>();
        _fishingSequenceTemplate.gameObject.SetActive(false);
        
        _templatesCreated = new List<FishingSequenceTemplate>();

        for (int i = 0; i < maxButtonTemplates; i++)
        {
            Transform fishingSequenceTemplate = Instantiate(_fishingSequenceTemplate.transform, templateParent);
            fishingSequenceTemplate.gameObject.SetActive(false);
            _templatesCreated.Add(fishingSequenceTemplate.GetComponent<FishingSequenceTemplate>());
        }
        
        SetActiveFishingPanel(false);
        SetActiveMobileButtons(isTesting);
    }

    /// <summary>
    /// The buttons are cached on the first call. This does not depend on Awake, so it works
    /// whichever object's Awake runs first.
    /// </summary>
    public SimulateKeyPress[] GetMobileFishingButtons()
    {
        if (_simulateKeyPress == null)
        {
            _simulateKeyPress = mobileFishingButton.GetComponentsInChildren<SimulateKeyPress>();
        }
        return _simulateKeyPress;
    }

    public void SetActiveFishingPanel(bool isActive)
    {
        fishingPanel.gameObject.SetActive(isActive);
    }

    public void SetFishingTitle(bool enable, string title)
    {
        fishingTitleText.enabled = enable;
        fishingTitleText.text = title;
    }
    
    public void SetFishingDescription(bool enable,string description)
    {
        fishingDescriptionText.enabled = enable;
        fishingDescriptionText.text = description;
    }
    
    public void SetSequenceCompleted(bool enable, string success)
    {
        fishingSequenceCompletedText.enabled = enable;
        fishingSequenceCompletedText.text = success;
    }

    /// <summary>
    /// buttonCount indexes the pool, so it must be below maxButtonTemplates. Slot 0 is marked
    /// selected on every call, so the first step is highlighted when a wave opens.
    /// </summary>
    public void SetActiveButtonSequence( int buttonCount ,ButtonReferenceSO buttonReference)
    {
        _templatesCreated[buttonCount].gameObject.SetActive(true);
        _templatesCreated[buttonCount].SetButtonSprite(buttonReference);
        _templatesCreated[buttonCount].SetEnableEffectSprite(false);
        _templatesCreated[0].SetEffectSpriteSelected();
        _templatesCreated[0].SetEnableEffectSprite(true);
    }

    public void ShowTimeGauge(bool enable)
    {
        if (timeGauge != null)
        {
            timeGauge.gameObject.SetActive(enable);   
        }
    }

    public void UpdateTimeGauge(float timeAmount)
    {
        timeGauge.SetImageFillAmount(timeAmount);
    }

    /// <summary>
    /// The index is the step just completed; the controller checks it against the wave's button
    /// count.
    /// </summary>
    public void FishingSequenceSuccess(int currentSequence)
    {
        _templatesCreated[currentSequence].SetEffectSpritePressed();  
    }

    public void NextFishingSequence(int nextSequence)
    {
        _templatesCreated[nextSequence].SetEffectSpriteSelected();
        _templatesCreated[nextSequence].SetEnableEffectSprite(true);
    }

    /// <summary>
    /// Hides every pooled slot, including those beyond the current wave.
    /// </summary>
    public void DesactiveSequenceButton()
    {
        for (int i = 0; i < _templatesCreated.Count; i++)
        {
            _templatesCreated[i].gameObject.SetActive(false);
        }
    }

    private void SetActiveMobileButtons(bool isActive)
    {
        if (mobileFishingButton != null)
        {
            mobileFishingButton.gameObject.SetActive(isActive);    
        }
    }
}
