using System;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Freezes the level's first player when fishing starts and unfreezes it when fishing ends,
/// fetching the player again if Initialize did not run or left it null.
/// </summary>
[Serializable]
public class FishingCharacterHandler
{
    private Character _player;

    public void Initialize()
    {
        _player = LevelManager.Instance.Players[0];
    }

    public void StartFishing()
    {
        if (_player == null)
        {
            _player = LevelManager.Instance.Players[0];
        }
        _player.Freeze();
    }

    public void FishingEnded()
    {
        if (_player == null)
        {
            _player = LevelManager.Instance.Players[0];
        }
        _player.UnFreeze();
    }
}
