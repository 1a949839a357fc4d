using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Es la controller que mantiene la interacxcion con los elementos de tipo storeInventoryItem
/// </summary>
public class InventoryInvestmentUIController : MonoBehaviour, MMEventListener<UIEvent>
{
    /// <summary>
    /// Referencia al controller encargado de mostar y activar o desactivar la interfaz de usuario para 
    /// la tienda de items 
    /// </summary>
    [Header("Dependencies")]
    [SerializeField] protected InvestmentUIView bankStoreUIController;

    protected InvestData _inventoryItem;

    /// <summary>
    /// The row currently selected. Its buttons are put back to their idle state when a different
    /// row is selected.
    /// </summary>
    protected InvestmentDisplayTemplate _currentSelection;
    protected int _currentMoney;
    protected int _moneyExpensed;

    public virtual void ShowInvestmentInventory(List<InvestData> items)
    {
        bankStoreUIController.OpenStore(items);
        // Starts listening when the store opens. Listening stops when it closes and in OnDisable.
        EventRegister.MMEventStartListening(this);
    }

    public virtual void SetCurrentMoney(int currentMoney)
    {
        _currentMoney = currentMoney;
    }

    protected virtual void SelectedInvestment(UIEvent eventType)
    {
        // The previous row gets its idle buttons back, and its money is cleared so it cannot
        // enable contributing.
        if (_currentSelection != null)
        {
            _currentSelection.DesactivateMortgage();
            _currentSelection.SetCurrentMoney(0);
        }

        // The row is found from the button that sent the event, by searching upward.
        _currentSelection = eventType.EventSender.GetComponentInParent<InvestmentDisplayTemplate>();

        if (_currentSelection == null) return;

        _currentSelection.SetCurrentMoney(_currentMoney);
        _currentSelection.ActivateMortgage();
        _inventoryItem = _currentSelection.Item;
    }

    protected virtual void SellInvestment()
    {
        if (_inventoryItem != null)
        {
            // The event is raised before the item is reset, so listeners get the item's state from
            // before the sale.
            BankEvent.Trigger(BankTransactionsTypes.SellInvestment, _inventoryItem);

            _currentSelection.DesactiveInvestmentInteraction();
            _inventoryItem.RestartInvestment();
            _inventoryItem = null;
            _currentSelection = null;
        }
    }

    /// <summary>
    /// Activa contenido relacionado a la contibución de inversiones
    /// </summary>
    protected virtual void SetActiveContributeFrame(bool isActive)
    {
        bankStoreUIController.SetActiveContributeFrame(isActive);
        bankStoreUIController.SetCurrentMoney(_currentMoney);
    }

    /// <summary>
    /// Activa contenido de mensaje informativo relacionado a la contibución de inversiones
    /// </summary>
    protected virtual void SetActiveMessageContributeFrame(bool isActive)
    {
        bankStoreUIController.SetMoneyContributed(_moneyExpensed);

        if (_inventoryItem != null)
        {
            bankStoreUIController.SetGloblalContributed(_inventoryItem.DailyContribute);
            bankStoreUIController.SetMaxInvestmentContribute(_inventoryItem.maxDailyContribute);
            bankStoreUIController.SetInvestmentName(_inventoryItem.ItemName);
        }

        bankStoreUIController.SetActiveContributeMessage(isActive);
    }

    protected virtual void ContributeToInvestment()
    {
        if (_inventoryItem != null)
        {
            // Must run first. It sets _moneyExpensed, which the two setters below store.
            CheckContributeLimitReached();

            _currentSelection.DesactiveInvestmentInteraction();
            _inventoryItem.AddToDailyContribute(_moneyExpensed);
            _inventoryItem.SetSingleDayContribute(_moneyExpensed);

            // Raised after the item has been updated, so listeners see the new contribution.
            BankEvent.Trigger(BankTransactionsTypes.Contribute, _inventoryItem);

            SetActiveMessageContributeFrame(true);
            bankStoreUIController.SetActiveCloseContributeFrameButton(true);
        }
    }

    protected virtual void CheckContributeLimitReached()
    {
        int overflowContribute = 0;
        int expendedFromOverflowContribute = 0;

        int totalContributed = 0; //Esta contribución representa lo que ya se había aportado antes + lo añadido ahora
        int dailyContributed = _inventoryItem.DailyContribute; //Esta referencia obtiene lo aportado en contribuciones anteriores
        int moneyExpensedContributed = bankStoreUIController.MoneyContributed; //Esta referencia obtiene la cantidad añadida para la contribccion bancaria
        int maxInvestmenContributed = _inventoryItem.maxDailyContribute; //Esta referencia obtiene la cantidad máxima permitida para contribuir

        // Example: 80 already given, 50 entered, and a maximum of 100 gives 130, which is over the
        // limit.
        totalContributed = dailyContributed + moneyExpensedContributed;
        _moneyExpensed = moneyExpensedContributed;

        if (totalContributed > maxInvestmenContributed)
        {
            totalContributed = maxInvestmenContributed;
            // Continuing the example, 130 minus 100 leaves 30 that does not fit.
            expendedFromOverflowContribute = (dailyContributed + moneyExpensedContributed) - totalContributed;
            overflowContribute = moneyExpensedContributed - expendedFromOverflowContribute;
            // Continuing the example, 50 minus 30 gives 20, so only the room left up to the
            // maximum is spent.
            _moneyExpensed = Mathf.Abs(overflowContribute);
        }
    }

    public virtual void CloseInventory()
    {
        bankStoreUIController.CloseStore();
        EventRegister.MMEventStopListening(this);
    }

    #region Events

    /// <summary>
    /// Determina acciones a ejecutar según el UIEvent que llega
    /// </summary>
    /// <param name="eventType"></param>
    public void OnMMEvent(UIEvent eventType)
    {
        switch (eventType.EventType)
        {
            case UIEventTypes.Select:
                SelectedInvestment(eventType);
                break;
            case UIEventTypes.SellInvestment:
                // The sender is selected first, so the sale applies to the row whose button was
                // pressed.
                SelectedInvestment(eventType);
                SellInvestment();
                break;
            case UIEventTypes.Buy:
                // Buy has no sender lookup. It acts on the selection made by an earlier Contribute
                // event.
                ContributeToInvestment();
                break;
            case UIEventTypes.Contribute:
                SelectedInvestment(eventType);
                SetActiveContributeFrame(true);
                SetActiveMessageContributeFrame(false);
                bankStoreUIController.SetActiveCloseContributeFrameButton(false);
                _currentSelection?.DesactiveInvestmentInteraction();
                break;
            case UIEventTypes.CloseInvestment:
                SetActiveContributeFrame(false);
                SetActiveMessageContributeFrame(false);
                bankStoreUIController.SetActiveCloseContributeFrameButton(false);
                _currentSelection?.DesactivateMortgage();
                // Closing drops the selection, so a later Buy or sell does nothing until something
                // is selected again.
                _inventoryItem = null;
                _currentSelection = null;
                break;
        }
    }
    #endregion

    protected virtual void OnDisable()
    {
        EventRegister.MMEventStopListening(this);
    }
}
