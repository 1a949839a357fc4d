using GallaTix.GarsaTo.Gameplay;
using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// Este elemento interactua con elementos que presentan un control sobre algun movimiento 
/// para ser avasallados(activar los botones)
/// </summary>
public class MobileElementInteractor : MonoBehaviour, IInteractor
{

    protected ButtonActivated zoneInteracted;
    protected bool isUsed;

    public bool IsUsed => isUsed;

    /// <summary>
    /// Determina ejecución si la zona es KeyOperatedZone
    /// </summary>
    public void Interact()
    {
        // Looks up the ButtonActivated on this GameObject once and caches it. Without one,
        // Interact does nothing.
        GetZoneInteractor();
        if (zoneInteracted != null)
        {
            zoneInteracted.TriggerButtonAction();
        }
    }

    public void Restart()
    {

    }

    protected void GetZoneInteractor()
    {
        if (zoneInteracted == null)
        {
            zoneInteracted = GetComponent<ButtonActivated>();
        }
    }
}
