/*
 * Drives investments through Lua calls and UI clicks on the level scenes, then checks the screen
 * dumps and the records that the run's server state collected. SignedIn registers a user and
 * writes a bearer token into the prefs, so every Play opens already signed in. Records picks the
 * single user's named record list, and Banks turns bank records into "type action value" strings
 * for ordered comparison. Tests that call Play twice depend on the sleep at Bed saving the game,
 * so the second run loads the portfolio. The last tests call InvestData, MoneyPerformanceHandler
 * and InvestmentsStorage directly, with no scene.
 */
using System.Text.Json.Nodes;

/// <summary>Investments (level 1's NPCs, the inventory's portfolio tab), the bank (level 2) and the nightly settlement,
/// played on the level scenes by a signed-in user.</summary>
public class InvestmentTests
{
    const string Level1 = "GarsaTo_Dev_Level1", Level2 = "GarsaTo_Dev_Level2";
    /// <summary>
    /// A Lua console command; it is issued both before and after the coins are picked up, to cover
    /// the no-coins case.
    /// </summary>
    const string InvestWithFarmer = "lua UserInvestMoneyCharacter(\"Granjera\")";

    static GameRun SignedIn()
    {
        var run = new GameRun();
        run.AddUser("ana@example.com", "secreto1");
        var prefs = new JsonObject { ["BearerToken"] = run.SignIn("ana@example.com", "secreto1") };
        File.WriteAllText(Path.Combine(run.DataPath, "PlayerPrefs.json"), prefs.ToJsonString());
        return run;
    }

    /// <summary>
    /// State["records"] is expected to hold exactly one key, the signed-in user; Single throws on
    /// none or on more than one.
    /// </summary>
    static JsonArray Records(GameRun run, string name) => (JsonArray)((JsonObject)run.State["records"]).Single().Value[name];

    /// <summary>
    /// For example, a purchase record reads "Investment CashOut 2".
    /// </summary>
    static string[] Banks(GameRun run) =>
        Records(run, "banks").Select(r => $"{r["body"]["transaction_types"]} {r["body"]["action"]} {r["body"]["value"]}").ToArray();

    [Fact]
    public void InvestingWithAnNpcTakesThePriceShowsItsIconAndPostsTheRecordsAFakeOneIsLostAndWithoutCoinsNothingChanges()
    {
        using var run = SignedIn();
        // Trace: the first invest, with 0 coins, changes nothing; the CoinStack gives 5, the
        // Granjera deal costs 2 and Buscador costs 1, leaving 5 - 2 - 1 = 2.
        var screens = GameRun.Screens(run.Play(Level1, InvestWithFarmer, "show", "goto CoinStack", InvestWithFarmer,
            "lua UserInvestMoneyCharacter(\"Buscador\")", "key I", "click PortfolioTab", "show", "wait 1"));
        Assert.Contains("text CoinsText: 0", screens[0]);
        Assert.DoesNotContain("GranjeraIcon", screens[0]);
        Assert.Contains("text CoinsText: 2", screens[1]);
        Assert.Contains("sprite GranjeraIcon: investment", screens[1]);
        Assert.Contains("sprite BuscadorIcon: investment", screens[1]);
        // Only the real deal gets an inventory entry and a row; Buscador shows an icon but leaves
        // no entry behind.
        Assert.Contains("inventory KoalaInvestmentInventory: [0] Granja de manzanas x1 | [1] -", screens[1]);
        Assert.Contains("text RowInvestmentName: Granja de manzanas", screens[1]);
        Assert.DoesNotContain("Mina de oro", screens[1]);
        Assert.Equal(new[] { "Investment CashOut 2", "Scam CashOut 1" }, Banks(run));
        Assert.Equal(new[] { "Win", "Lose" }, Records(run, "actions").Select(r => (string)r["body"]["action"]));
        // The type string is compared exactly as the game posts it.
        Assert.Equal(new[] { "Invesments", "Invesments" }, Records(run, "time").Select(r => (string)r["body"]["type"]));
    }

    [Fact]
    public void ThePortfolioTabShowsTheRowsAndContributesWithinTheCoinsAndTheDailyMaximumAndSells()
    {
        using var run = SignedIn();
        // Trace: 5 coins less the 2-coin purchase leaves 3; typing 9 is cut to those 3, and
        // confirming contributes only 2, the daily maximum, leaving 1.
        var screens = GameRun.Screens(run.Play(Level1, "goto CoinStack", InvestWithFarmer, "key I", "click PortfolioTab", "show",
            "click ContributeButton", "type ContributeInput 9", "show", "click ContributeConfirmButton", "show",
            "click ContributeCloseButton", "click SellButton", "show", "wait 1"));
        // The row shows value 10 and a contribution progress of 0 out of the daily 2 before any
        // contribution is made.
        foreach (var row in new[] { "RowInvestmentValue: 10", "RowPerformance: 1", "RowGrossPercentage: 50.00%", "RowProgressBar: bar 0.00", "RowProgress: 0/2" })
            Assert.Contains(row, screens[0]);
        Assert.Contains("input ContributeInput: 3", screens[1]); // the coins held
        foreach (var row in new[] { "CoinsText: 1", "RowInvestmentValue: 12", "RowPerformance: 2", "RowProgressBar: bar 1.00", "RowProgress: 2/2", "ContributeMessageText: Aportaste 2" })
            Assert.Contains(row, screens[2]);
        // The sale brings the coins from 1 to 5, and the row and the inventory entry go away.
        Assert.Contains("text CoinsText: 5", screens[3]);
        Assert.DoesNotContain("RowInvestmentName", screens[3]);
        Assert.Contains("inventory KoalaInvestmentInventory: [0] - |", screens[3]);
        Assert.Equal(new[] { "Investment CashOut 2", "Contribute CashOut 2", "Sell CashIn 4", "Investment CashIn 2" }, Banks(run));
    }

    [Fact]
    public void AnAmountTypedThenDeletedContributesNothing()
    {
        using var run = SignedIn();
        // The second type command clears the field, so the confirm finds no amount: the coins stay
        // at 3 and the progress at 0/2.
        var screen = GameRun.Screens(run.Play(Level1, "goto CoinStack", InvestWithFarmer, "key I", "click PortfolioTab", "click ContributeButton",
            "type ContributeInput 1", "type ContributeInput", "click ContributeConfirmButton", "show")).Single();
        Assert.Contains("text CoinsText: 3", screen);
        Assert.Contains("text RowProgress: 0/2", screen);
    }

    [Fact]
    public void ClosingTheInventoryOnThePortfolioTabEndsItsContributionSoTheExchangeBuyContributesNothing()
    {
        using var run = SignedIn();
        run.Play(Level1, "goto CoinStack", InvestWithFarmer, "key I", "click PortfolioTab", "click ContributeButton", "type ContributeInput 1",
            "click ContributeConfirmButton", "key I", "goto OrcExchanger", "key Interact", "click ExchangeBuyButton", "wait 1");
        Assert.Equal(new[] { "Investment CashOut 2", "Contribute CashOut 1" }, Banks(run));
    }

    [Fact]
    public void TheBankOfLevel2MortgagesTheSelectedInvestmentAndCloses()
    {
        using var run = SignedIn();
        // The first run buys the deal and sleeps to save it; the second run opens level 2 with
        // that saved portfolio.
        run.Play(Level1, "goto CoinStack", InvestWithFarmer, "goto Bed", "key Interact", "wait 1");
        var screens = GameRun.Screens(run.Play(Level2, "show", "lua BankLoan(0, 0)", "show", "click SelectButton", "click MortgageButton", "show",
            "click CloseBankButton", "show"));
        // Level 2's starting coins come from the save, so they are read from the first dump rather
        // than fixed, then checked to rise by the mortgage's 10.
        int coins = int.Parse(screens[0].Split("text CoinsText: ")[1].Split('\n')[0]);
        Assert.DoesNotContain("TimeText", screens[1]);
        Assert.Contains("text RowInvestmentValue: 10", screens[1]);
        Assert.Contains("text MortgageButtonText: Hipotecar", screens[1]);
        // After mortgaging, the row shows its installment count and the mortgage button is gone.
        Assert.Contains("text RowInvestmentMorgaged: Hipotecada: 0/1", screens[2]);
        Assert.DoesNotContain("MortgageButtonText", screens[2]);
        Assert.Contains($"text CoinsText: {coins + 10}", screens[3]);
        Assert.DoesNotContain("RowInvestmentName", screens[3]);
        Assert.Equal("Mortgage CashIn 10", Banks(run).Last());
    }

    [Fact]
    public void AtNightTheEarningsLessTheMortgageDebtArePaidTheMortgageEndsAndTheSummaryAndDialogueVariablesUpdate()
    {
        using var run = SignedIn();
        var output = run.Play(Level1, "goto CoinStack", InvestWithFarmer, "lua UpdateInvestDailyEarnings(\"Granjera\", 3)",
            "lua BankLoan(0, 0)", "click MortgageButton", "click CloseBankButton", "goto Bed", "key Interact", "wait 2",
            "key I", "click PortfolioTab", "show", "lua GetProgressRate(0)", "lua GetCurrentProgress(0)",
            "lua Variable[\"InterestRate\"]", "lua Variable[\"CurrentWealth\"]");
        var screen = GameRun.Screens(output)[0];
        // 3 coins, 10 for the mortgage, then 4 earned (1 + 3) less the debt of 11 (10 at 19 %: the rate that the quests
        // of level 1, none done, give; in one installment)
        foreach (var text in new[] { "CoinsText: 6", "DailyPerformance: $ 4", "TotalEarnings: $ 4", "DailyDebt: $ 11", "TotalDebt: $ 11", "NetPerformance: $ -7" })
            Assert.Contains("text " + text, screen);
        // Only the form of the rate is checked, not its number.
        Assert.Matches(@"text LoanRate: \d+ %", screen);
        Assert.DoesNotContain("Hipotecada", screen);
        Assert.Contains("text SellButtonText: Vender", screen);
        // Each Lua result line follows its echoed command, so the values are tied to the variables
        // that produced them.
        Assert.Contains("> lua Variable[\"InterestRate\"]\n[lua] 15\n> lua Variable[\"CurrentWealth\"]\n[lua] 5", output);
        // Skip(2) drops the purchase and the mortgage records, leaving only the night's
        // settlement.
        Assert.Equal(new[] { "Performance CashIn 4", "Debt CashOut 11" }, Banks(run).Skip(2));
    }

    [Fact]
    public void AGameSavedAtNightLoadsWithTheNightsSettlementTheClockRunningAndTheNightsRules()
    {
        using var run = SignedIn();
        // the sleep's save holds the time at night and the last time of day, day
        run.Play(Level1, GameRun.CloseInstructions.Concat(new[] { "goto CoinStack", InvestWithFarmer, "wait 1", "goto Bed", "key Interact", "wait 0.8" }).ToArray());
        // Skip(1) drops the purchase record; what is left is the night's settlement from the first
        // run.
        var night = Banks(run).Skip(1).ToArray();
        var output = run.Play(Level1, GameRun.CloseInstructions.Concat(new[] { "show", "wait 10", "show", "goto TeleportBosque", "key Interact", "wait 0.1" }).ToArray());
        var screens = GameRun.Screens(output);
        Assert.DoesNotContain("[error]", output);
        Assert.Equal(night.Concat(night), Banks(run).Skip(1)); // the night's settlement runs again on the load, once
        Assert.Contains("text CoinsText: 4", screens[0]); // 3 saved, and the night's earnings
        // The clock reads 20:0x on the load and 20:1x ten seconds later, so it keeps running after
        // a night load.
        Assert.Matches(@"text TimeText: 20:0\d", screens[0]);
        Assert.Matches(@"text TimeText: 20:1\d", screens[1]);
        // The night rules are in force after the load: the teleport refuses to be used.
        Assert.Contains("[prompt] TeleportBosque: can't be used", output);
    }

    [Fact]
    public void AfterASaveThePortfolioAndItsContributionsComeBackInLevel1AndInLevel2()
    {
        using var run = SignedIn();
        run.Play(Level1, "goto CoinStack", InvestWithFarmer, "key I", "click PortfolioTab", "click ContributeButton",
            "type ContributeInput 1", "click ContributeConfirmButton", "key I", "goto Bed", "key Interact", "wait 1");
        foreach (var level in new[] { Level1, Level2 })
        {
            // Both levels load the same save; the 1-coin contribution shows as progress 1/2.
            var screen = GameRun.Screens(run.Play(level, "key I", "click PortfolioTab", "show"))[0];
            Assert.Contains("inventory KoalaInvestmentInventory: [0] Granja de manzanas x1", screen);
            Assert.Contains("text RowInvestmentName: Granja de manzanas", screen);
            Assert.Contains("text RowProgress: 1/2", screen);
        }
    }

    [Fact]
    public void AMortgageIsPaidInItsInstallmentsWithInterestThenTheInvestmentIsBoughtAgain()
    {
        // A direct unit check with no scene: a mortgage of 10 and a daily earning of 1 on a 2-coin
        // investment, with 2 contributed and two installments left.
        var farm = new InvestData { investMoney = 2, dailyEarned = 1, mortgageExpense = 10 };
        farm.SetGrossPercentage();
        farm.AddToDailyContribute(2);
        farm.SetInvesState(InvestStates.Mortgaged);
        farm.SetInitialDaysInDebt(2);
        farm.SetDaysInDebt(2);
        var handler = new MoneyPerformanceHandler(2);
        handler.SetDebtParameters(20);
        // Select is deferred, so each night's CalculateNetPerformance runs only when Assert.Equal
        // enumerates it, once per element and in order; enumerating again would run more nights.
        var nights = Enumerable.Range(0, 3).Select(_ => (handler.CalculateNetPerformance(new List<InvestData> { farm }), handler.DailyDebt, farm.InvestState));
        // (10 + 20 %) over two installments; the earnings are 1 and the contribution's 50 % of 2
        Assert.Equal(new[] { (-4, 6, InvestStates.Mortgaged), (-4, 6, InvestStates.Bought), (2, 0, InvestStates.Bought) }, nights);
    }
}

/// <summary>The investments' storage, on objects made in this process (alone, as they share the player's lists).</summary>
[Collection("Player in this process")]
public class InvestmentsStorageTests
{
    /// <summary>
    /// Exposes a load path for the test: it sets the stored serializable and extracts it, as a load
    /// from a save would.
    /// </summary>
    class LoadedStorage : InvestmentsStorage
    {
        public void Load(InvestStorageSerializable saved) { _investStorage = saved; ExtractSerializedData(saved); }
    }

    static InvestmentItem Deal(string npcName)
    {
        var item = UnityEngine.ScriptableObject.CreateInstance<InvestmentItem>();
        item.investData = new InvestData { npc = UnityEngine.ScriptableObject.CreateInstance<NPCInvestSO>() };
        item.investData.npc.npcName = npcName;
        return item;
    }

    [Fact]
    public void APurchaseAfterALoadTakesTheOrderAfterTheLoadedOnes()
    {
        var settings = UnityEngine.ScriptableObject.CreateInstance<InvestSettingsSO>();
        settings.investData = new List<InvestmentItem> { Deal("Granjera"), Deal("Pescador") };
        var holder = new UnityEngine.GameObject("Storage");
        // Inactive while settings is assigned, so Awake sees the deal list when the object is
        // activated.
        holder.SetActive(false);
        var storage = holder.AddComponent<LoadedStorage>();
        UnityEngine.SceneFile.Set(storage, "settings", settings);
        holder.SetActive(true);
        var saved = new InvestStorageSerializable();
        // The loaded Granjera purchase already holds order 1.
        saved.AddSingleData(new InvestDataSave { npc = "Granjera", investState = InvestStates.Bought, investmentOrder = 1 });
        storage.Load(saved);
        // The order passed here is 1, yet the expected order is 2, after the loaded purchase.
        storage.SetInvestmentState(settings.investData[1].investData.npc, InvestStates.Bought, 1);
        Assert.Equal(2, storage.InvestDataMap["Pescador"].InvestmentOrder);
        // DestroyImmediate removes the object now, before another test in this collection runs.
        UnityEngine.Object.DestroyImmediate(holder);
    }
}
