/*
 * Builds the investment feature on top of what BuildBase made. It reads inventoryPanel,
 * mainInventory, hudGroup, money, npcs, prefabs, canvas and inventoryInput, so it can only run
 * once those are filled. The steps are: create the deal settings and the investment inventory,
 * split the inventory panel into two tab sections, wire the portfolio window and the bank window,
 * then put every controller on one object and join the tabs to it. Both windows take row templates
 * built under prefabs. Build deactivates prefabs at the end, so those templates stay hidden while
 * copies of them fill the windows.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.InventoryEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The investments, which the levels share: the deals (one an NPC), the investment inventory, the inventory panel's
/// tabs (items, portfolio: rows, contribution frame, the six summary texts), the bank window, and the object
/// "InvestController" holding the controller, the investment manager, the storage (whose saved file is named after
/// the object, so a level reads what another saved) and the portfolio's controller.
/// </summary>
public abstract partial class LevelBase
{
    /// <summary>
    /// The one name that ties the deals' items, the settings' investmentInventoryName, the
    /// inventory object, its display and its details together.
    /// </summary>
    protected const string InvestmentInventory = "KoalaInvestmentInventory";
    /// <summary>The deals; level 1 places their NPCs.</summary>
    protected InvestSettingsSO investSettings;

    protected void BuildInvestments()
    {
        investSettings = ScriptableObject.CreateInstance<InvestSettingsSO>();
        investSettings.loanInstallments = 1;
        investSettings.minLoanRate = 5;
        investSettings.maxLoanRate = 20;
        investSettings.investmentInventoryName = InvestmentInventory;
        // The order is used later: investData[0], the apple farm, becomes the bank manager's
        // investmentReference. The mine sets only investMoney, dailyEarned and fakeInvestment, so
        // its other InvestData fields keep their defaults.
        investSettings.investData = new List<InvestmentItem>
        {
            Deal("Granja", "Granja de manzanas", "Granjera", new InvestData { investMoney = 2, dailyEarned = 1, mortgageExpense = 10, sellValue = 3, maxDailyContribute = 2 }),
            Deal("Mina", "Mina de oro", "Buscador", new InvestData { investMoney = 1, dailyEarned = 5, fakeInvestment = true }),
        };
        // Four slots, placed beside the main inventory under the same parent (the "Inventories"
        // object), and typed Main rather than Equipment.
        AddInventory(InvestmentInventory, 4, Inventory.InventoryTypes.Main, mainInventory.transform.parent);

        // ---------- the inventory panel's tabs: what the base put in the panel, and the portfolio ----------
        var baseParts = inventoryPanel.Cast<Transform>().ToList();
        var itemsSection = Group("ItemsSection", inventoryPanel);
        // worldPositionStays is false, so each part keeps its local placement relative to its new
        // parent.
        foreach (var part in baseParts) part.SetParent(itemsSection.transform, false);
        var portfolio = Group("PortfolioSection", inventoryPanel);
        Display(InvestmentInventory, portfolio.transform);
        // Since "Investment" is neither "Item" nor "Weapon", Details names the quantity text
        // "InvestmentValue".
        Details(Add<InventoryDetailsInvestmentExtended>("InvestmentDetails", portfolio.transform), InvestmentInventory, "Investment");

        var summary = Add<InvestUIView>("InvestSummary", portfolio.transform);
        // Each pair is a field of the summary view and the name of the text created for it; for
        // example ("loanRateText", "LoanRate") sets loanRateText to a new text called LoanRate.
        foreach (var (field, name) in new[] { ("dialyPerformanceText", "DailyPerformance"), ("totalEarningsText", "TotalEarnings"),
            ("dailyDebtText", "DailyDebt"), ("totalDebtText", "TotalDebt"), ("totalNetPerformanceText", "NetPerformance"), ("loanRateText", "LoanRate") })
            Set(summary, field, UIText(name, summary.transform));
        var investPanel = Object("InvestPanel", summary.transform);
        Set(summary, "investmentPanel", investPanel.transform);
        Set(summary, "investButton", UIButton("InvestButton", investPanel.transform, "Invertir"));
        Set(summary, "cancelButton", UIButton("CancelInvestButton", investPanel.transform, "Cancelar"));

        // The same frame is the portfolio view's bankStoreFrame, and the rows and both contribute
        // frames sit inside it.
        var frame = Group("PortfolioFrame", portfolio.transform);
        var view = frame.gameObject.AddComponent<InvestmentUIView>();
        Set(view, "bankStoreFrame", frame);
        Set(view, "investmentParent", Object("PortfolioRows", frame.transform).transform);
        // The portfolio row's second button is Sell. Because this template is an
        // InvestmentInventoryDisplayTemplate, Row also gives it a contribute button, a bar and a
        // progress text.
        Set(view, "investmentDisplayTemplate", Row<InvestmentInventoryDisplayTemplate>("PortfolioRow", "SellButton", "Vender", UIEventTypes.SellInvestment));
        var contribute = Object("ContributeFrame", frame.transform);
        Set(view, "contributeFrame", contribute.transform);
        Set(view, "titleText", Text("ContributeTitle", contribute.transform));
        Set(view, "titleMessage", "¿Cuánto quieres aportar hoy?");
        var amount = Input("ContributeInput", contribute.transform);
        amount.placeholder = Text("ContributePlaceholder", amount.transform);
        Set(view, "moneyContributeInputField", amount);
        Set(view, "inputFieldPlaceHolderMessage", "Monedas");
        // Confirm raises Buy and cancel raises CloseInvestment.
        Set(view, "storeButtons", new[]
        {
            Interactable("ContributeConfirmButton", contribute.transform, "Aportar", UIEventTypes.Buy),
            Interactable("ContributeCancelButton", contribute.transform, "Cancelar", UIEventTypes.CloseInvestment),
        });
        // A second frame, shown after a contribution, with its message, progress text, bar and a
        // close button that also raises CloseInvestment.
        var message = Object("ContributeMessage", frame.transform);
        Set(view, "messageContributeFrame", message.transform);
        Set(view, "investmentContributeText", Text("ContributeMessageText", message.transform));
        Set(view, "investmentContributeMessage", "Aportaste");
        Set(view, "progressContributeText", Text("ContributeProgress", message.transform));
        Set(view, "investmentProgressBar", Bar("ContributeProgressBar", message.transform));
        Set(view, "closeContributeMessageButton", Interactable("ContributeCloseButton", message.transform, "Aceptar", UIEventTypes.CloseInvestment));

        // ---------- the bank window (Lua BankLoan opens it) ----------
        var bankFrame = Group("BankFrame", canvas);
        var bankView = bankFrame.gameObject.AddComponent<BankStoreUIController>();
        Set(bankView, "bankStoreFrame", bankFrame);
        Set(bankView, "investmentParent", Object("BankRows", bankFrame.transform).transform);
        Set(bankView, "hud", hudGroup.gameObject);
        // A plain InvestmentDisplayTemplate, so bank rows get Select and Mortgage only, with no
        // contribute parts.
        Set(bankView, "investmentDisplayTemplate", Row<InvestmentDisplayTemplate>("BankRow", "MortgageButton", "Hipotecar", UIEventTypes.Mortgage));
        Set(bankView, "storeButtons", new[] { Interactable("CloseBankButton", bankFrame.transform, "Cerrar", UIEventTypes.CloseBank) });
        var bank = Add<BankManager>("BankManager");
        Set(bank, "bankStoreUIController", bankView);
        Set(bank, "investmentReference", investSettings.investData[0]);

        // ---------- the controller's object ----------
        var invest = Object("InvestController");
        // The controller, storage, investment manager and portfolio UI controller share this
        // object. The summary's InvestUIController goes on the summary's own object instead.
        var controller = invest.AddComponent<InvestController>();
        var storage = invest.AddComponent<InvestmentsStorage>();
        Set(storage, "settings", investSettings);
        Set(storage, "persistent", true);
        invest.AddComponent<MoneyInvestmentManager>();
        Set(invest.AddComponent<InventoryInvestmentUIController>(), "bankStoreUIController", view);
        Set(controller, "settings", investSettings);
        Set(controller, "moneyHandler", money);
        Set(controller, "investUIController", summary.gameObject.AddComponent<InvestUIController>());
        Set(controller, "npcTransformParent", npcs);
        Set(controller, "bankManager", bank);
        Set(controller, "_audioSource", invest.AddComponent<AudioSource>());

        // categoryButtons and menuSection are parallel lists: index 0 is the items tab and
        // section, index 1 the portfolio tab and section, which matches investmentInventoryIndex
        // 1.
        var tabs = Add<MenuCategories>("InventoryTabs", inventoryPanel);
        Set(tabs, "investController", controller);
        Set(tabs, "categoryButtons", new List<Button> { UIButton("ItemsTab", tabs.transform, "Objetos"), UIButton("PortfolioTab", tabs.transform, "Inversiones") });
        Set(tabs, "menuSection", new List<CanvasGroup> { itemsSection, portfolio });
        Set(tabs, "investmentInventoryIndex", 1);
        // Closing the inventory through the input manager also runs the tabs' CloseInventory.
        inventoryInput.OnClose.AddListener(tabs.CloseInventory);
    }

    /// <summary>A deal: the investment item (what the investment inventory holds) with its NPC.</summary>
    static InvestmentItem Deal(string id, string itemName, string npcName, InvestData data)
    {
        // A stack of at most one in the investment inventory. For example, Deal("Mina", …,
        // "Buscador", …) gives ID Mina and the short description "Inversión de Buscador".
        var item = Item<InvestmentItem>(id, itemName, InvestmentInventory, 1);
        item.ShortDescription = "Inversión de " + npcName;
        // Each deal gets its own new NPC asset, named after npcName, which is stored on the data
        // before the data is put on the item.
        data.npc = ScriptableObject.CreateInstance<NPCInvestSO>();
        data.npc.npcName = npcName;
        item.investData = data;
        return item;
    }

    /// <summary>The template of a window's rows (a copy a row): the investment's texts, Select and a second button.</summary>
    T Row<T>(string name, string secondName, string secondLabel, UIEventTypes second) where T : InvestmentDisplayTemplate
    {
        // Built under prefabs, so the template itself is hidden at the end of Build.
        var row = Add<T>(name, prefabs.transform);
        Set(row, "investmentMortgagedMessage", "Hipotecada");
        Set(row, "investmentImage", Add<Image>("RowIcon", row.transform));
        // Each field name yields both the field and the object name: "shortDescription" sets
        // shortDescriptionText to a text called RowShortDescription.
        foreach (var field in new[] { "investmentName", "shortDescription", "longDescription", "investmentValue", "performance", "grossPercentage", "investmentMorgaged" })
            Set(row, field + "Text", Text("Row" + char.ToUpper(field[0]) + field.Substring(1), row.transform));
        Set(row, "selectButton", Interactable("SelectButton", row.transform, "Elegir", UIEventTypes.Select));
        // Whatever its label or event, the second button always fills mortgageButton: Sell for the
        // portfolio, Mortgage for the bank.
        Set(row, "mortgageButton", Interactable(secondName, row.transform, secondLabel, second));
        if (row is InvestmentInventoryDisplayTemplate)
        {
            Set(row, "contributeButton", Interactable("ContributeButton", row.transform, "Aportar", UIEventTypes.Contribute));
            Set(row, "progressBar", Bar("RowProgressBar", row.transform));
            Set(row, "progressInvestmentText", Text("RowProgress", row.transform));
        }
        return row;
    }

    /// <summary>
    /// A filled image for progress; its fillAmount is left as Image sets it.
    /// </summary>
    static Image Bar(string name, Transform parent)
    {
        var bar = Add<Image>(name, parent);
        bar.sprite = new Sprite { name = "bar" };
        bar.type = Image.Type.Filled;
        return bar;
    }
}
