using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// Template del elemento storebox que controla la comunicacion con los botones y 
/// que se mostrara en el inventario de la tienda
/// </summary>
public class InvestmentDisplayTemplate : MonoBehaviour
{
    /// <summary>
    /// /Mensaje mostrado en la display para el item ya hipotecado
    /// </summary>
    [Header("Settings")]
    [SerializeField] protected string investmentMortgagedMessage;
    /// <summary>
    /// /Sprite de la imagen de referencia para mostrar el producto
    /// </summary>
    [Header("ImageBox")]
    [SerializeField] protected Image investmentImage;
    /// <summary>
    /// Texto de nombre del producto a comprar, texto de descripccion y precio del producto respectivamente
    /// </summary>
    [Header("TextBox")]
    [SerializeField] protected TextMeshProUGUI investmentNameText;
    [SerializeField] protected TextMeshProUGUI shortDescriptionText;
    [SerializeField] protected TextMeshProUGUI longDescriptionText;
    [SerializeField] protected TextMeshProUGUI investmentValueText;
    [SerializeField] protected TextMeshProUGUI performanceText;
    [SerializeField] protected TextMeshProUGUI grossPercentageText;
    [SerializeField] protected TextMeshProUGUI investmentMorgagedText;
    /// <summary>
    /// Botones para seleccionar y hipotecar
    /// </summary>
    [Header("Buttons")]
    [SerializeField] protected BaseElementInteractable selectButton;
    [SerializeField] protected BaseElementInteractable mortgageButton;

    protected InvestData _item;

    protected int _currentMoney;
    public InvestData Item => _item;

    protected virtual void Awake()
    {
        // Rows start with only the select button shown.
        SetActiveSelectButton(true);
        SetActiveMortgageButton(false);
    }

    /// <summary>
    /// Muestra la info del elemento(item vendible)
    /// </summary>
    /// <param name="item"></param>
    public virtual void DisplayInvestmentData(InvestData item)
    {
        _item = item;

        ShowInvestmentSprite(item.ItemSprite);
        ShowInvestmentName(item.ItemName);
        ShowShortDescription(item.ItemShortDescription);
        ShowLongDescription(item.ItemLongDescription);
        ShowInvestmentValue(item.GetMortgagedExpense().ToString());
        ShowPerformanceValue(item.GetDailyEarnedContributed().ToString());
        ShowInvestmentAlreadyMortgagedText(_item.InvestState == InvestStates.Mortgaged);
        ShowGrossPercentage();
    }

    public virtual void ActivateMortgage()
    {
        SetActiveSelectButton(false);
        // Mortgaging is offered only for items in the Bought state.
        SetActiveMortgageButton(_item.InvestState == InvestStates.Bought);
    }

    public virtual void DesactivateMortgage()
    {
        SetActiveSelectButton(true);
        SetActiveMortgageButton(_item.InvestState == InvestStates.Bought);
    }

    public virtual void DesactiveInvestmentInteraction()
    {
        SetActiveSelectButton(false);
        SetActiveMortgageButton(false);
    }

    public virtual void SetCurrentMoney(int currentMoney)
    {
        _currentMoney = currentMoney;
    }

    /// <summary>
    /// Muestra el ícono que representa el producto a comprar
    /// </summary>
    /// <param name="investmentSprite"></param>
    protected virtual void ShowInvestmentSprite(Sprite investmentSprite)
    {
        investmentImage.sprite = investmentSprite;
    }

    /// <summary>
    /// Muestra el nombre del producto a comprar
    /// </summary>
    /// <param name="investmentName"></param>
    protected virtual void ShowInvestmentName(string investmentName)
    {
        investmentNameText.text = investmentName;
    }

    /// <summary>
    /// Muestra la descripccion corta del producto a comprar
    /// </summary>
    /// <param name="shortDescription"></param>
    protected virtual void ShowShortDescription(string shortDescription)
    {
        shortDescriptionText.text = shortDescription;
    }

    /// <summary>
    /// Muestra la descripccion larga del producto a comprar
    /// </summary>
    /// <param name="longDescription"></param>
    protected virtual void ShowLongDescription(string longDescription)
    {
        longDescriptionText.text = longDescription;
    }

    /// <summary>
    /// Muestra el precio del producto a comprar
    /// </summary>
    /// <param name="investmentValue"></param>
    protected virtual void ShowInvestmentValue(string investmentValue)
    {
        investmentValueText.text = investmentValue;
    }

    /// <summary>
    /// Muestra el rendimiento del producto a comprar
    /// </summary>
    /// <param name="investmentValue"></param>
    protected virtual void ShowPerformanceValue(string investmentValue)
    {
        performanceText.text = investmentValue;
    }

    /// <summary>
    /// Mostrar el texto de ya hipotecada para los items con dicho estado
    /// </summary>
    /// <param name="isMortgaged"></param>
    protected virtual void ShowInvestmentAlreadyMortgagedText(bool isMortgaged)
    {
        // Example: 10 initial days with 4 still in debt shows "message: 6/10".
        int daysExpended = _item.InitialDaysInDebt - _item.DaysInDebt;
        string investmentMorgagedString = $"{investmentMortgagedMessage}: {daysExpended}/{_item.InitialDaysInDebt}";
        // The text is built every time but shown only for mortgaged items. Otherwise the label is
        // emptied.
        investmentMorgagedText.text = isMortgaged ? investmentMorgagedString : "";
    }

    protected virtual void ShowGrossPercentage()
    {
        // GrossPercentage is a fraction. 0.125 shows "12.50%", and with the "00.00" format 0.05
        // shows "05.00%".
        float grossPercentage = _item.GrossPercentage * 100;
        grossPercentageText.text = grossPercentage.ToString("00.00") + "%";
    }

    /// <summary>
    /// Activa o desactiva el botón seleccionador
    /// </summary>
    /// <param name="isActive"></param>
    protected virtual void SetActiveSelectButton(bool isActive)
    {
        selectButton.SetActive(isActive);
    }

    /// <summary>
    /// Activa o desactiva el botón de hipotecar
    /// </summary>
    /// <param name="isActive"></param>
    protected virtual void SetActiveMortgageButton(bool isActive)
    {
        // A row without a mortgage button is allowed. Both the GameObject and the interactable's
        // own state are switched.
        if (mortgageButton != null)
        {
            mortgageButton.gameObject.SetActive(isActive);
            mortgageButton.SetActive(isActive);
        }
    }
    public virtual void SetActiveButton()
    {
        SetActiveMortgageButton(_item.InvestState == InvestStates.Bought);
    }
}
