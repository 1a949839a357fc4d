/*
 * Pairs an ability name, matched by string when mounting, with a CharacterAbility reference.
 */
using System;
using MoreMountains.TopDownEngine;

[Serializable]
public class MountsAbilitiesData
{
    public string ability;
    public CharacterAbility characterAbility;
}
