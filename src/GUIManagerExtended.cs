/*
 * Singleton HUD manager that fills the fuel and wealth bars and hides or shows the HUD around
 * dialogue conversations and minigame tutorial events. While enabled it listens for
 * MinigameTutorialEvent and, if a DialogueManager exists, for conversation start and end; it also
 * forces desktop input mode. Visibility always goes through SetCanvasGroupdHUDVisibility, which
 * sets alpha and raycast blocking together on the main HUD group and on each mobile button group.
 * The _inConversation flag makes that method return without effect during a conversation, so
 * tutorial events cannot change the HUD then.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine.UI;

public class GUIManagerExtended : MMSingleton<GUIManagerExtended>, MMEventListener<MinigameTutorialEvent>
{
	[Tooltip("the fuel bars to update")] 
	public Image[] FuelBars;
	[Tooltip("the wealth bars to update")]
	public Image[] WealthBars;
	[Tooltip("the HUD")]
	public CanvasGroup canvasGroupHUD;
	public CanvasGroup[] buttonMobileHUD;
	public Transform pauseButton;
	protected bool _inConversation;
	
	/// <summary>
	/// On enable, we start listening for events
	/// </summary>
	protected virtual void OnEnable()
	{
		this.MMEventStartListening<MinigameTutorialEvent>();
		if (DialogueManager.instance != null)
		{
			DialogueManager.instance.conversationStarted +=  OnConversationStarted;
			DialogueManager.instance.conversationEnded += OnConversationEnded;
		}

		InputManager.Instance.InputForcedMode = InputManager.InputForcedModes.Desktop;
	}
	
	protected void OnConversationStarted(Transform t)
	{
		// The HUD is hidden before the flag is set, because once _inConversation is true the
		// visibility call has no effect.
		SetCanvasGroupdHUDVisibility(0f);
		SetInConversation(true);
	}
	
	protected void OnConversationEnded(Transform t)
	{
		// The flag is cleared first for the same reason, so that the call below can show the HUD
		// again.
		SetInConversation(false);
		SetCanvasGroupdHUDVisibility(1f);
	}
	
	protected void SetInConversation(bool inConversation)
	{
		_inConversation = inConversation;
	}

	/// <summary>
	/// Updates the fuel bars
	/// </summary>
	/// <param name="currentFuel">Current fuel.</param>
	/// <param name="minFuel">Minimum fuel.</param>
	/// <param name="maxFuel">Max fuel.</param>
	/// <param name="playerID">Player I.</param>
	public virtual void UpdateFuelBar(float currentFuel,float minFuel,float maxFuel,string playerID)
	{
		if (FuelBars == null) { return; }
		if (FuelBars.Length == 0) { return; }

		foreach(Image bar in FuelBars)
		{
			if (bar == null) { continue; }
			// minFuel is not used; the fill is currentFuel / maxFuel, so 30 of 120 gives 0.25, and
			// a zero max leaves the bar unchanged.
			if (maxFuel != 0)
				bar.fillAmount = currentFuel / maxFuel;
		}			
	}

	/// <summary>
	/// Updates the wealth bars
	/// </summary>
	/// <param name="currentWealth">Current wealth.</param>
	/// <param name="minWealth">Minimum wealth.</param>
	/// <param name="maxWealth">Max wealth.</param>
	public virtual void UpdateWealthBar(float currentWealth,float minWealth,float maxWealth)
	{
		if (WealthBars == null) { return; }
		if (WealthBars.Length == 0) { return; }

		foreach(Image bar in WealthBars)
		{
			if (bar == null) { continue; }
			// Same rule as the fuel bars: 50 of 200 gives 0.25, and a zero max leaves the bar
			// unchanged.
			if (maxWealth != 0)
				bar.fillAmount = currentWealth / maxWealth;
		}			
	}
	
	protected virtual void SetCanvasGroupdHUDVisibility(float alpha)
	{
		if(_inConversation)
			return;
		if (canvasGroupHUD != null)
		{
			canvasGroupHUD.alpha = alpha;
			// Raycasts are blocked unless fully transparent, so a hidden HUD does not take clicks.
			canvasGroupHUD.blocksRaycasts = (alpha == 0f) ? false : true;
		}


		foreach (var button in buttonMobileHUD)
		{
			if (button != null)
			{
				button.alpha = alpha;
				button.blocksRaycasts = (alpha == 0f) ? false : true;
			}
		}
	}
	
	protected virtual void SetActivePauseButton(bool isActive)
	{
		if (pauseButton != null)
		{
			pauseButton.gameObject.SetActive(isActive);
		}
	}
	
	public void OnMMEvent(MinigameTutorialEvent eventType)
	{
		switch (eventType.EventType)
		{
			case MinigameTutorialType.ShowInstructions:
				SetCanvasGroupdHUDVisibility(0f);
				SetActivePauseButton(false);
				break;
			case MinigameTutorialType.HideInstructions:
				SetCanvasGroupdHUDVisibility(1f);
				SetActivePauseButton(true);
				break;
			// ShowPanel and HidePanel give the same states as HideInstructions and
			// ShowInstructions.
			case MinigameTutorialType.ShowPanel:
				SetCanvasGroupdHUDVisibility(1f);
				SetActivePauseButton(true);
				break;
			case MinigameTutorialType.HidePanel:
				SetCanvasGroupdHUDVisibility(0f);
				SetActivePauseButton(false);
				break;
		}
	}

	/// <summary>
	/// On disable, we stop listening for events
	/// </summary>
	protected virtual void OnDisable()
	{
		this.MMEventStopListening<MinigameTutorialEvent>();
		if (DialogueManager.instance != null)
		{
			DialogueManager.instance.conversationStarted -=  OnConversationStarted;
			DialogueManager.instance.conversationEnded -= OnConversationEnded;
		}
	}
}
