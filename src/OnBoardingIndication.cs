/*
 * Holds a read-only ID for one onboarding hint, along with Inspector-set image and sprite pairs;
 * Initialize activates its GameObject and Conclude deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class IndicationItem
{
    public Image indicationImage;
    public Sprite[] indicationSprites;
}
public class OnBoardingIndication : MonoBehaviour
{
    [SerializeField] private int indicationID;

    [SerializeField] private IndicationItem[] indicationItems;

    public int IndicationID => indicationID;

    public void Initialize()
    {
        gameObject.SetActive(true);
    }

    public void Conclude()
    {
        gameObject.SetActive(false);
    }
}
