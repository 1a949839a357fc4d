/*
 * Lists quest kinds: Collect is 0, Kill 1, Give 2.
 */
using GallaTix.GarsaTo.Entities;
using GallaTix.GarsaTo.Gameplay;
using UnityEngine;
using UnityEngine.Events;

namespace GallaTix.GarsaTo.Handlers
{
    public enum QuestType { Collect, Kill, Give }

}
