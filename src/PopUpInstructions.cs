/*
 * Shows the popup while a collider tagged Player is inside this object's 2D trigger, and hides it
 * when that collider leaves.
 */
using UnityEngine;

public class PopUpInstructions : MonoBehaviour
{
    [SerializeField]
    private GameObject popup;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            popup.SetActive(true);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
            popup.SetActive(false);
    }
}
