/*
 * A settings asset for quest sequence fades. The fade ID here must match the one the fade-out
 * event carries.
 */
using MoreMountains.Tools;
using UnityEngine;

[CreateAssetMenu(fileName = "SequenceSettings", menuName = "ScriptableObjects/Quest/Settings")]
public class QuestSequenceSettingsSO : ScriptableObject
{
    public bool ignoreTimeScale;
    public int fadeID;
    public float fadeInDuration;
    public float targetAlpha;
    public MMTweenType curve;
}
