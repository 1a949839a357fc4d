/*
 * Quest track entry that keeps a flag for whether it has already been shown once.
 */
using PixelCrushers.DialogueSystem;

public class StandardUIQuestTrackTemplateExtended : StandardUIQuestTrackTemplate
{
	protected bool _questShowed;
	public bool QuestShowed => _questShowed;

	public virtual void SetQuestShowed(bool showed)
	{
		_questShowed = showed;
	}

}
