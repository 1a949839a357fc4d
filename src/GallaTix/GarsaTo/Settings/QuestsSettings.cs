/*
 * Declares an empty ScriptableObject settings asset, created from the Create Settings/Quest
 * Settings menu.
 */
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.Tools;
using UnityEngine;

namespace GallaTix.GarsaTo.Settings
{
    [CreateAssetMenu(fileName = "Quests Settings", menuName = "Create Settings/Quest Settings")]
    public class QuestsSettings : ScriptableObject
    {
    }
}
