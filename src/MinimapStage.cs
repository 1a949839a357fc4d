using System;
using UnityEngine;


/// <summary>
/// A room of the level: a trigger area that reports a character of its data's layers entering it.
/// </summary>
public class MinimapStage : MonoBehaviour
{
    public Action<MinimapStage> CharacterEnteredStage;

    private MinimapStageData _minimapData;

    /// <summary>
    /// Sets the room's ID and the layers it reacts to.
    /// </summary>
    public void SetMinimapRoomID(MinimapStageData minimapData)
    {
        _minimapData = minimapData;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if ((_minimapData.characterLayerMask & (1 << other.gameObject.layer)) == 0)
        {
            return;
        }

        CharacterEnteredStage?.Invoke(this);
    }
}
