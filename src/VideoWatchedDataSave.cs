using UnityEngine;

/// <summary>
/// Guarda la info de los videos con nombre y si fue visto o no
/// </summary>
[System.Serializable]
public class VideoWatchedDataSave
{
        public string videoName;
        public bool videoWatched;
}
