/*
 * A ScriptableObject that holds the chosen character gender and saves or loads it through a
 * SaveGenderSelection whose key combines savePlayerPrefReference with a user string.
 * InitializeSaver must run before SaveData. LoadData without it just returns the value already
 * held. RestartData clears only the in-memory values, and they persist only after the next
 * SaveData.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GenderSelection", menuName = "ScriptableObjects/Character/Gender")]
public class CharacterGenderSelectedSO : ScriptableObject
{
    public bool genderSelected;
    public int genderSelection;

    public string savePlayerPrefReference;
    public string playerActorName;
       
    private SaveGenderSelection _genderDataHandler;
    private string _saveUserDataRef;

    /// <summary>
    /// Builds the storage key, for example reference "Gender" and user "user1" give "Gender_user1".
    /// Calling it again replaces the handler, so later saves go to the new key.
    /// </summary>
    public void InitializeSaver(string userData)
    {
        _saveUserDataRef = savePlayerPrefReference + "_" + userData;
        _genderDataHandler = new SaveGenderSelection(_saveUserDataRef);
    }

    public void SaveData()
    {
        // Writes only genderSelection; genderSelected is not part of what is saved.
        _genderDataHandler.SaveData(genderSelection);
    }

    public int LoadData()
    {
        // Without InitializeSaver the handler is null, and the value held in the asset is returned
        // unchanged.
        if (_genderDataHandler != null)
        {
            _genderDataHandler.LoadData();
            genderSelection = _genderDataHandler.GenderSelection;
        }

        return genderSelection;
    }

    public void RestartData()
    {
        genderSelected = false;
        genderSelection = 0;
    }
}

/// <summary>
/// A serializable pair of the same two gender fields, for data that needs them outside the asset.
/// </summary>
[System.Serializable]
public class GenderSelectedData
{
    public bool genderSelected;
    public int genderSelection;
}
