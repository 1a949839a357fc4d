/*
 * Turns inventory pick events into on-screen alerts. Each pick of one or more items becomes a
 * prefab under the container, and the oldest alert is evicted once the cap is reached. Each alert
 * also gets a timer coroutine that removes it after alertDuration. activeAlerts is the shared
 * record: it sets the eviction order, decides which timers still act, and controls whether the
 * start line shows.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class AlertsUIManager : MonoBehaviour, MMEventListener<MMInventoryEvent>
{
    [SerializeField] private GameObject alertPrefab;
    [SerializeField] private Transform alertContainer;
    [SerializeField] private float alertDuration = 5f;
    [SerializeField] private int maxAlerts = 4;
    [SerializeField] private Image startLine;
    /// <summary>
    /// Ordered oldest first, so index 0 is always the next to be evicted.
    /// </summary>
    private List<GameObject> activeAlerts = new List<GameObject>();

    private void OnEnable()
    {
        SetStartLine();
        StartListeningEvent();
        // A deactivation stops the hide timers, so the alerts still shown get theirs again.
        foreach (GameObject alert in activeAlerts) StartCoroutine(HideAlertAfterDelay(alert, alertDuration));
    }

    #region Events
    public void StartListeningEvent() 
    {
        this.MMEventStartListening<MMInventoryEvent>();
    }

    public void StopListentingEvent() 
    {
        this.MMEventStopListening<MMInventoryEvent>();
    }
    #endregion

    public void ShowAlert(string itemName, int itemNumber, Sprite icon) 
    {
        GameObject alertObject = Instantiate(alertPrefab, alertContainer);
        AlertUI alertUi = alertObject.GetComponent<AlertUI>();

        // E.g. itemNumber 3 and itemName "Key" give "Recibiste X3 Key".
        string message = $"Recibiste X{itemNumber} {itemName}";
        alertUi.SetAlert(message, icon);
        alertUi.ShowAlert();

        // With maxAlerts 4 and four alerts listed, the fifth pick destroys the oldest before
        // adding itself, so the list stays at four.
        if (activeAlerts.Count >= maxAlerts)
        {
            GameObject oldestAlert = activeAlerts[0];
            activeAlerts.RemoveAt(0);
            Destroy(oldestAlert);
        }

        activeAlerts.Add(alertObject);

        StartCoroutine(HideAlertAfterDelay(alertObject, alertDuration));
        SetStartLine();
    }

    private void SetStartLine() 
    {
        startLine.gameObject.SetActive(activeAlerts.Count > 0);
    }

    private IEnumerator HideAlertAfterDelay(GameObject alertObject, float delay)
    {
        // WaitForSeconds runs on scaled time, so a zero time scale also holds the alert on screen.
        yield return new WaitForSeconds(delay);
        // An alert evicted early is no longer listed, so its timer ends here without touching the
        // destroyed object.
        if (activeAlerts.Contains(alertObject))
        {
            AlertUI alertUI = alertObject.GetComponent<AlertUI>();
            alertUI.HideAlert();
            activeAlerts.Remove(alertObject);
            Destroy(alertObject);
            SetStartLine();
        }
    }
    public void OnMMEvent(MMInventoryEvent eventType)
    {
        if (eventType.InventoryEventType == MMInventoryEventType.Pick) 
        {
            if (eventType.Quantity >= 1) 
            {
                InventoryItem item = eventType.EventItem;
                string itemName = item.ItemName;
                int itemNumber = eventType.Quantity;
                Sprite itemIcon = item.Icon;
                ShowAlert(itemName, itemNumber, itemIcon);
            }
        }
    }

    private void OnDisable()
    {
        StopListentingEvent();
    }
}
