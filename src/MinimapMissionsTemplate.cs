using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Text;
using System.Linq;
using System;
using PixelCrushers.DialogueSystem;


/// <summary>
/// A class to represent a quest that can be displayed in a minimap.
/// </summary>
public class MinimapMissionsTemplate : BaseElementInteractable
{
    public Action OnMissionOpen;

    [SerializeField] protected ButtonInteractableActionSO hoverOutAction;
    [SerializeField] protected MinimapMissionTemplateSettingsSO settings;

    [Header("Dependencies")]
    [SerializeField] protected GameObject descriptionPanel;
    [SerializeField] protected TMP_Text missionText;
    [SerializeField] protected TMP_Text missionDescriptionText;
    [SerializeField] protected Image missionIcon;
    [SerializeField] protected Image backgroundMissionIcon;

    protected LayoutElement _layOutElement;

    protected LayoutElement _descriptionLayOutElement;

    protected string _questReference;
    protected QuestState _questState;

    /// <summary>
    /// Represents the current description of the mission.
    /// </summary>
    protected string _currentMissionDescription;

    /// <summary>
    /// Length of the description.
    /// </summary>
    protected float _descriptionLength;

    /// <summary>
    /// Minimum height.
    /// </summary>
    protected float _minHeight;

    /// <summary>
    /// Indicates whether the description is open or not.
    /// </summary>
    protected bool isOpenDescription;

    public string QuestReference => _questReference;

    private void OnEnable()
    {
        // Every re-enable collapses the description and resets the height to the layout's minimum.
        isOpenDescription = false;

        descriptionPanel.SetActive(false);

        ConfigureLayoutElement();
    }

    /// <summary>
    /// Toggles the visibility of the mission description panel and updates the mission description height.
    /// </summary>
    public void OpenDescription()
    {
        if (isOpenDescription)
        {
            descriptionPanel.SetActive(false);
            isOpenDescription = false;
            SetMissionDescriptionHeight();
            return;
        }

        // An empty description never opens, so a mission without text stays collapsed.
        if (!isOpenDescription && !string.IsNullOrEmpty(_currentMissionDescription))
        {
            OnMissionOpen?.Invoke();
            descriptionPanel.SetActive(true);
            isOpenDescription = true;
            SetMissionDescriptionHeight();
        }
    }
    
    /// <summary>
    /// Sets the quest reference.
    /// </summary>
    /// <param name="quest">The quest reference to be set.</param>
    public virtual void SetQuestReference(string quest)
    {
        _questReference = quest;
    }

    /// <summary>
    /// Sets the mission text in the UI.
    /// </summary>
    /// <param name="mission">The text to be set as the mission text.</param>
    public virtual void SetMissionText(string mission)
    {
        missionText.text = mission;
    }

    /// <summary>
    /// Sets the quest state.
    /// </summary>
    /// <param name="state">The quest state to be set.</param>
    public virtual void SetQuestState(QuestState state)
    {
        _questState = state;
    }

    /// <summary>
    /// Sets the mission description text.
    /// </summary>
    /// <param name="mission">The new description to set.</param>
    public virtual void SetMissionDescriptionText(string mission)
    {
        // Null, empty or unchanged text is skipped, so the previous description and height stay.
        if (string.IsNullOrEmpty(mission) || _currentMissionDescription == mission)
        {
            return;
        }

        _currentMissionDescription = mission;
        // Height grows linearly with character count, e.g. 120 characters with heightScaler 2.5
        // gives 300.
        _descriptionLength = _currentMissionDescription.Length * settings.heightScaler;
        missionDescriptionText.text = FormatText(_currentMissionDescription);
    }

    /// <summary>
    /// Sets the mission image.
    /// </summary>
    /// <param name="icon">The sprite icon for the mission image.</param>
    public virtual void SetMissionImage(Sprite icon)
    {
        missionIcon.sprite = icon;
    }

    /// <summary>
    /// Sets the background mission image.
    /// </summary>
    /// <param name="icon">The sprite icon to be set.</param>
    public virtual void SetBackgroundMissionImage(Sprite icon)
    {
        backgroundMissionIcon.sprite = icon;
    }

    /// <summary>
    /// Configures the layout element for the current object.
    /// </summary>
    protected virtual void ConfigureLayoutElement()
    {
        GetLayoutElement();

        if (_layOutElement == null)
        {
            return;
        }

        // The minimum comes from the LayoutElement on the object, not from settings.minHeight.
        _minHeight = _layOutElement.minHeight;
        _layOutElement.preferredHeight = _minHeight;
    }

    /// <summary>
    /// Sets the height of the mission description based on whether the description is open or collapsed.
    /// </summary>
    protected virtual void SetMissionDescriptionHeight()
    {
        GetLayoutElement();

        if (_layOutElement == null)
        {
            return;
        }

        _layOutElement.preferredHeight = isOpenDescription ? _descriptionLength : _minHeight;

        if (_descriptionLayOutElement == null)
        {
            return;
        }

        // The panel uses the same height as the whole entry, both open and collapsed.
        _descriptionLayOutElement.preferredHeight = isOpenDescription ? _descriptionLength : _minHeight;
    }

    /// <summary>
    /// Retrieves the LayoutElement components for the layout and description panel.
    /// </summary>
    protected virtual void GetLayoutElement()
    {
        if (_layOutElement == null)
        {
            _layOutElement = GetComponent<LayoutElement>();
        }

        if (_descriptionLayOutElement == null)
        {
            // Assumes descriptionPanel is assigned; it is dereferenced without a null check.
            _descriptionLayOutElement = descriptionPanel.GetComponent<LayoutElement>();
        }
    }

    /// <summary>
    /// Method called when the button is hovered over.
    /// </summary>
    protected override void ButtonHoverEnteredMethod()
    {
        UIEvent.Trigger(buttonAction.buttonAction, this);
    }

    /// <summary>
    /// Method called when the button hover state is exited.
    /// </summary>
    protected override void ButtonHoverExitedMethod()
    {
        UIEvent.Trigger(hoverOutAction.buttonAction, this);
    }

    /// <summary>
    /// Takes the quest description text and uses bullet wrapper to format the text to a custom bullet sprite.
    /// </summary>
    /// <param name="text">Characters to be formatted.</param>
    protected string FormatText(string text)
    {
        StringBuilder textFormatted = new StringBuilder();

        // Blank lines are dropped; each remaining line becomes a bullet followed by a blank line.
        foreach (string line in text.Split('\n').Where(line => line != string.Empty))
        {
            textFormatted.Append(BulletWrapper(line) + "\n\n");
        }

        return textFormatted.ToString();
    }

    /// <summary>
    /// Wraps the bullet points in a sprite tag and concatenates it with the value.
    /// </summary>
    /// <param name="value">The value to be prefixed with the bullet points.</param>
    protected string BulletWrapper(string value)
    {
        // Uses the sprite named "0" in the text's own sprite asset; spriteAsset must be set or
        // this throws.
        return "<sprite=\"" + missionDescriptionText.spriteAsset.name + "\"" + " name=\"0\"> " + value;
    }
}
