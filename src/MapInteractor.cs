/*
 * Keeps a map sprite set by callers and turns the assigned map UI object on when ShowMap is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapInteractor : MonoBehaviour
{
    [SerializeField] private GameObject mapUI;

    private Sprite mapSprite;

    public void SetMapImage(Sprite currentMapSprite)
    {
        mapSprite = currentMapSprite;
    }

    public void ShowMap()
    {
        mapUI.SetActive(true);
    }
}
