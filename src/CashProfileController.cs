/*
 * Fills a profile panel with a health percentage and the current weapon's attack value. While
 * enabled, it listens for the progress bar's movement-stop events to push health to the view. It
 * also listens for inventory events, so that opening the inventory refreshes the attack text and
 * focuses the weapon inventory display. OnDisable removes exactly the listeners that OnEnable
 * adds, so toggling the object does not stack duplicates.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class CashProfileController : ControllerBase, MMEventListener<MMInventoryEvent>
{
    [SerializeField] private CashProfileView cashProfileView;
    [SerializeField] private Text attackText;
    [SerializeField] private Text weaponNameText;
    [SerializeField] private CharacterHandleWeapon currentWeapon;
    [SerializeField] private MMProgressBar progressBar;
    [SerializeField] InventoryDisplay weaponInventoryDisplay;
   
    public override void OnEnable()
    {
        progressBar.OnBarMovementDecreasingStop.AddListener(UpdateHealth);
        progressBar.OnBarMovementIncreasingStop.AddListener(UpdateHealth);
        this.MMEventStartListening<MMInventoryEvent>();
    }

    public override void OnDisable()
    {
        progressBar.OnBarMovementDecreasingStop.RemoveListener(UpdateHealth);
        progressBar.OnBarMovementIncreasingStop.RemoveListener(UpdateHealth);
        this.MMEventStopListening<MMInventoryEvent>();
    }
    
    private void UpdateHealth()
    {
        // Scales the progress to a percentage and truncates it: 0.756 becomes 75.6 and then 75.
        float healthBar = progressBar.BarProgress * 100;
        cashProfileView.SetHealt((int)healthBar);
    }
    
    public void UpdateInformation()
    {
        // This is a lazy lookup. The loop keeps overwriting the field, so with several players the
        // last one's component is used.
        if (currentWeapon == null)
        {
            foreach (Character character in LevelManager.Instance.Players)
            {
                currentWeapon = character.GetComponent<CharacterHandleWeapon>();
            }
        }

        if (currentWeapon.CurrentWeapon != null)
        {
            MeleeWeapon[] meleeWeapon = currentWeapon.CurrentWeapon.GetComponents<MeleeWeapon>();
            // With two or more MeleeWeapon components, the second one's minimum damage is shown.
            // With one, the first is shown. With none, the attack text is left unchanged.
            if (meleeWeapon.Length > 1)
            {
                attackText.text = meleeWeapon[1].MinDamageCaused.ToString();
            }
            else if (meleeWeapon.Length > 0)
            {
                attackText.text = meleeWeapon[0].MinDamageCaused.ToString();
            }
        }
    }
    
    public void OnMMEvent(MMInventoryEvent eventType)
    {
        // All other inventory event types are ignored.
        if (eventType.InventoryEventType == MMInventoryEventType.InventoryOpens)
        {
            UpdateInformation();
            weaponInventoryDisplay.Focus();
        }
    }
}
