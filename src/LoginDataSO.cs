/*
 * Asset that holds the user's email; RestartData clears it to null.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "LoginData",
    menuName = "ScriptableObjects/SaveSystem/LoginData")]
public class LoginDataSO : ScriptableObject
{
    public string userEmail;

    public void RestartData()
    {
        userEmail = null;
    }
}
