/*
 * Drives the contribute panel of an investment screen: an input field for the amount, a
 * confirmation message, and a progress text and bar. Awake hides the frame, the message and the
 * close button, hooks the input field and fills in the title and placeholder. Showing or hiding
 * the frame resets every stored value. A caller must therefore set the name, money and totals
 * after SetActiveContributeFrame and before SetActiveContributeMessage, which formats them into
 * the message and the progress display.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class InvestmentUIView : BankStoreUIController
{
    [Header("ContributeFrame")]
    [SerializeField] protected Transform contributeFrame;
    [SerializeField] protected Transform messageContributeFrame;

    [Header("InputFieldBox")]
    [SerializeField] protected TMP_InputField moneyContributeInputField;

    [Header("TextBox")]
    [SerializeField] protected TextMeshProUGUI titleText;
    [SerializeField] protected TextMeshProUGUI investmentContributeText;
    [SerializeField] protected TextMeshProUGUI progressContributeText;

    [Header("ProgressBar")]
    [SerializeField] protected Image investmentProgressBar;

    [Header("Button")]
    [SerializeField] protected BaseElementInteractable closeContributeMessageButton;

    [Header("Settings")]
    [SerializeField] protected string titleMessage;
    [SerializeField] protected string inputFieldPlaceHolderMessage;
    [SerializeField] protected string investmentContributeMessage;

    /// <summary>
    /// Values supplied by the caller for the current contribution; RestartValues sets them all back
    /// to zero or null whenever the frame is shown or hidden.
    /// </summary>
    protected string _investmentName;

    protected int _moneyContributed;
    protected int _currentMoney;
    protected int _globalContributed;
    protected int _maxInvestmentContribute;
    public int MoneyContributed => _moneyContributed;

    protected override void Awake()
    {
        base.Awake();

        SetActiveContributeFrame(false);

        SetActiveContributeMessage(false);

        SetActiveCloseContributeFrameButton(false);

        // Every edit of the amount goes through MoneyContributeChanged, which keeps
        // _moneyContributed between 0 and _currentMoney.
        moneyContributeInputField.onValueChanged.AddListener(MoneyContributeChanged);

        SetTitleText();
    }

    public virtual void SetActiveContributeFrame(bool isActive)
    {
        if (contributeFrame != null)
        {
            // Values are reset on both opening and closing. If no frame is assigned, the whole
            // block is skipped, so the values and the input text stay as they were.
            RestartValues();
            moneyContributeInputField.text = null;
            // _currentMoney is 0 at this point, so any amount typed before the caller sets the
            // money again is clamped to 0.
            moneyContributeInputField.ActivateInputField();
            contributeFrame.gameObject.SetActive(isActive);
        }
    }

    public virtual void SetInvestmentName(string name) => _investmentName = name;

    public virtual void SetCurrentMoney(int currentMoney) => _currentMoney = currentMoney;

    public virtual void SetMoneyContributed(int moneyContributed) => _moneyContributed = moneyContributed;

    public virtual void SetGloblalContributed(int globalContributed) => _globalContributed = globalContributed;

    public virtual void SetMaxInvestmentContribute(int maxInvestmentContribute) => _maxInvestmentContribute = maxInvestmentContribute;

    public virtual void SetActiveContributeMessage(bool isActive)
    {
        if (messageContributeFrame != null)
        {
            messageContributeFrame.gameObject.SetActive(isActive);
        }

        if (investmentContributeText != null)
        {
            // Example: a message of "You gave", an amount of 50 and a name of "Farm" give "You
            // gave 50 \n Farm", with the name on its own line. A null name leaves that line empty.
            string message = string.Format("{0} {1} \n {2}", investmentContributeMessage, _moneyContributed, _investmentName);
            investmentContributeText.gameObject.SetActive(isActive);
            investmentContributeText.text = message;
        }

        // The progress text and bar are refreshed even when hiding, using whatever totals are
        // currently set.
        SetProgressText();
        SetProgressBar();
    }

    public virtual void SetActiveCloseContributeFrameButton(bool isActive) => closeContributeMessageButton.SetActive(isActive);
    protected virtual void RestartValues()
    {
        SetCurrentMoney(0);
        SetMoneyContributed(0);
        SetGloblalContributed(0);
        SetMaxInvestmentContribute(0);
        SetInvestmentName(null);
    }
    /// <summary>
    /// An emptied field is 0; other text that does not parse is ignored and the last valid amount
    /// kept. A value above _currentMoney is written back clamped; with 0 money any entry becomes 0.
    /// </summary>
    protected virtual void MoneyContributeChanged(string value)
    {
        int parsedValue = 0;
        if (string.IsNullOrEmpty(value))
        {
            _moneyContributed = 0;
        }
        else if (int.TryParse(value, out parsedValue))
        {
            _moneyContributed = parsedValue;
            // Clamping happens after parsing, so -5 becomes 0, and 900 with 500 money becomes 500;
            // the field then shows the clamped number.
            _moneyContributed = Mathf.Clamp(_moneyContributed, 0, _currentMoney);
            moneyContributeInputField.text = _moneyContributed.ToString();
        }
    }

    protected virtual void SetTitleText()
    {
        titleText.text = titleMessage;

        // The cast requires the placeholder to be a TextMeshProUGUI; any other Graphic type throws
        // InvalidCastException.
        TextMeshProUGUI placeholderText = (TextMeshProUGUI) moneyContributeInputField.placeholder;
        placeholderText.text = inputFieldPlaceHolderMessage;
    }

    /// <summary>
    /// Shows the raw totals, for example "300/1000".
    /// </summary>
    protected virtual void SetProgressText() => progressContributeText.text = string.Format("{0}/{1}", _globalContributed, _maxInvestmentContribute);

    protected virtual void SetProgressBar()
    {
        float increasedMoneyFloat = _globalContributed;
        float maxAcceptedMoney = _maxInvestmentContribute;
        // A zero maximum gives an empty bar instead of dividing by zero. Example: 300 of 1000
        // gives 0.3. Ratios above 1 are clamped to a full bar by Image.fillAmount.
        float ratio = maxAcceptedMoney != 0f ? increasedMoneyFloat / maxAcceptedMoney : 0f;
        investmentProgressBar.fillAmount = ratio;
    }
}
