/*
 * Shows fishingIcon while any 2D collider enters this object's trigger and hides it on exit, with
 * no filter on which collider it is.
 */
using UnityEngine;
using TMPro;

public class FishingPopUp : MonoBehaviour
{
    [SerializeField] private GameObject fishingIcon;

    private void Start()
    {
        fishingIcon.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        fishingIcon.SetActive(true);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        fishingIcon.SetActive(false);
    }
}
