/*
 * Keeps a gender index in memory and mirrors it to PlayerPrefs under the key given at
 * construction. With a null or empty key, SaveData and LoadData do nothing and the index stays at
 * 0.
 */
using System;
using UnityEngine;

[Serializable]
public class SaveGenderSelection
{
    string _playerPrefReference;
    int _genderSelection;
    public int GenderSelection => _genderSelection;

    public SaveGenderSelection(string reference)
    {
        _playerPrefReference = reference;

        _genderSelection = 0;
    }

    public void SaveData(int selection)
    {
        if (!string.IsNullOrEmpty(_playerPrefReference))
        {
            _genderSelection = selection;
            PlayerPrefs.SetInt(_playerPrefReference, selection);
        }
    }

    public void LoadData()
    {
        if (!string.IsNullOrEmpty(_playerPrefReference))
        {
            _genderSelection = PlayerPrefs.GetInt(_playerPrefReference);
        }
    }
}
