using UnityEngine;

/// <summary>
/// The addresses the game talks to: its web server and the API key of the sign-in service.
/// </summary>
[CreateAssetMenu(fileName = "Enviroment", menuName = "ScriptableObjects/Enviroment")]
public class EnviromentSO : ScriptableObject
{
    [SerializeField] private string serverUrl;
    [SerializeField] private string firebaseApiKey;

    public string CurrentServerUrl => serverUrl;
    public string CurrentFirebaseApiKey => firebaseApiKey;

    /// <summary>
    /// Callers append "/" and the endpoint, so the server address is kept without a trailing slash.
    /// </summary>
    public void SetUrls()
    {
        serverUrl = serverUrl.TrimEnd('/');
    }
}
