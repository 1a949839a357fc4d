using UnityEngine;


/// <summary>
/// A quest's place on the minimap; its marker starts hidden.
/// </summary>
public class MinimapQuestLocationReference : MonoBehaviour
{
    [SerializeField] private string questName;
    [SerializeField] private GameObject questMarker;

    public MinimapQuestLocationData MinimapData { get; private set; }

    private void Awake()
    {
        MinimapData = new MinimapQuestLocationData { questName = questName, questMarker = questMarker };
        questMarker.SetActive(false);
    }
}
