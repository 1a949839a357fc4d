/*
 * Extends the quest tracker so that tracks appear one at a time instead of staying on screen. Each
 * refresh reuses a quest's existing track by name, so its shown flag survives, and destroys tracks
 * for quests no longer listed. It then shows each not-yet-shown track for settings.timeShowing
 * seconds, hides it and marks it shown. A ShowQuests UI event replays every track in turn in
 * unscaled time, and no new replay starts until timeUntilShowAgain has passed.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PixelCrushers;
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class StandardUIQuestTrackerExtended : StandardUIQuestTracker, MMEventListener<UIEvent>
{

	[Header("Settings")]
	[SerializeField] protected QuestTrackerSettingsSO settings;
	protected StandardUIQuestTrackTemplate _currentQuest;
	protected Coroutine _showingQuestCorutine;
	protected bool _showingMissions;

	protected override void OnEnable()
	{
		base.OnEnable();
		this.MMEventStartListening<UIEvent>();
	}

	protected override IEnumerator RefreshAtEndOfFrame()
	{
		yield return CoroutineUtility.endOfFrame;
		// Every existing track starts out unused; AddQuestTrack reuses each quest's own, and whatever
		// is left afterwards is destroyed.
		unusedInstances.AddRange(instantiatedItems);
		// Sibling indices restart at zero, so tracks follow the order in which quests are added
		// below.
		siblingIndexCounter = 0;
		int numAdded = 0;
		foreach (var quest in QuestLog.GetAllQuests((showActiveQuests ? (QuestState.Active | QuestState.ReturnToNPC) : 0) |
		                                            (showCompletedQuests ? (QuestState.Success | QuestState.Failure) : 0)))
		{
			if (!QuestLog.IsQuestTrackingEnabled(quest)) continue;
			AddQuestTrack(quest);
			numAdded++;
		}

		// With no tracks, the container stays visible only when showContainerIfEmpty is set.
		if (container != null) container.gameObject.SetActive(showContainerIfEmpty || numAdded > 0);
		// Anything still unused here belongs to a quest that was not added this time, so it is
		// removed from the list and destroyed.
		for (int i = 0; i < unusedInstances.Count; i++)
		{
			if (instantiatedItems.Contains(unusedInstances[i])) instantiatedItems.Remove(unusedInstances[i]);
			Destroy(unusedInstances[i].gameObject);
		}

		unusedInstances.Clear();
		// The list is rebuilt, so a change during the showing below starts a new refresh.
		refreshCoroutine = null;

		// Iterates over a copy, so a refresh that adds or removes tracks during the waits does not
		// break this loop.
		foreach (StandardUIQuestTrackTemplate item in new List<StandardUIQuestTrackTemplate>(instantiatedItems))
		{
			if (item != null)
			{
				StandardUIQuestTrackTemplateExtended newItem = item as StandardUIQuestTrackTemplateExtended;
				newItem.gameObject.SetActive(!newItem.QuestShowed);
				// Uses scaled time, unlike the realtime waits in SubShowingQuests, so a timeScale
				// of 0 keeps the track on screen.
				yield return new WaitForSeconds(settings.timeShowing);
				// Every track costs one timeShowing wait, whether shown or not: with three tracks
				// and 2 seconds, the last one is hidden after about 6 seconds.
				DesactivateCurrentMission(item);
				newItem.SetQuestShowed(true);
			}
		}

	}

	protected override void AddQuestTrack(string quest)
	{
		if (container == null || questTrackTemplate == null) return;
		var title = GetQuestHeading(quest);
		GameObject newInstance;
		// A quest keeps its own track, and with it whether it was already shown.
		int shownTrack = unusedInstances.FindIndex(track => track != null && track.name == title);
		if (shownTrack >= 0)
		{
			newInstance = unusedInstances[shownTrack].gameObject;
			unusedInstances.RemoveAt(shownTrack);
		}
		else
		{
			newInstance = Instantiate(questTrackTemplate.gameObject);
			if (newInstance == null)
			{
				Debug.LogError(string.Format("{0}: {1} couldn't instantiate quest track template",
					new object[] {DialogueDebug.Prefix, name}));
				return;
			}
		}

		// Naming the track by its heading is what lets the next refresh find it again.
		newInstance.name = title;
		newInstance.transform.SetParent(container.transform, false);
		var newTrackInstance = newInstance.GetComponent<StandardUIQuestTrackTemplate>();
		// A reused track is already in instantiatedItems, so this check prevents a second entry.
		if (!instantiatedItems.Contains(newTrackInstance)) instantiatedItems.Add(newTrackInstance);
		_currentQuest = newTrackInstance;
		if (newTrackInstance != null)
		{
			SetupQuestTrackInstance(newTrackInstance, quest, title);
			// Tracks are ordered by the quest log's order in this refresh.
			newTrackInstance.transform.SetSiblingIndex(siblingIndexCounter++);
		}


	}

	protected virtual void DesactivateCurrentMission(StandardUIQuestTrackTemplate item)
	{
		if (item != null)
		{
			item.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Ignores requests while a replay or its cooldown is running. Both flags are cleared only at
	/// the end of SubShowingQuests or in OnDisable.
	/// </summary>
	protected virtual void ShowQuests()
	{
		if (!_showingMissions && _showingQuestCorutine == null)
		{
			_showingMissions = true;
			_showingQuestCorutine = StartCoroutine(SubShowingQuests());
		}

	}

	/// <summary>
	/// Shows each track for timeShowing real seconds, then hides it. With n tracks the run lasts n
	/// × timeShowing + timeUntilShowAgain: 3 tracks at 2 s with a 5 s cooldown take 11 s.
	/// </summary>
	protected virtual IEnumerator SubShowingQuests()
	{
		foreach (StandardUIQuestTrackTemplate item in new List<StandardUIQuestTrackTemplate>(instantiatedItems))
		{
			if (item != null)
			{
				item.gameObject.SetActive(true);
			}

			yield return new WaitForSecondsRealtime(settings.timeShowing);

			if (item != null)
			{
				item.gameObject.SetActive(false);
			}
		}

		yield return new WaitForSecondsRealtime(settings.timeUntilShowAgain);
		_showingMissions = false;
		_showingQuestCorutine = null;
	}

	public void OnMMEvent(UIEvent eventType)
	{
		if (eventType.EventType == UIEventTypes.ShowQuests)
		{
			ShowQuests();
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Resetting the flags here lets ShowQuests start a new replay after the tracker is enabled
		// again.
		_showingMissions = false;
		_showingQuestCorutine = null;
		this.MMEventStopListening<UIEvent>();
	}
}
