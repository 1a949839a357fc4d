/*
 * Plays level 1 through the game runner with a signed-in user and checks the store, the orc-coin
 * exchange, the forge and food boosts. Each test scripts commands, splits the output into the
 * screens captured by each "show", and asserts on their text. Some tests also check the
 * transaction and article records the run sent, or the saved player prefs. The second class builds
 * profile and weapon objects directly in this process instead of playing the level.
 */
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>Level 1's store, prices by day, orc-coin exchange, forge and boost food, played as `./play GarsaTo_Dev_Level1` by a signed-in user.</summary>
public class StoreTests
{
    static string Play(GameRun run, params string[] commands) => run.PlaySignedIn("GarsaTo_Dev_Level1", commands);

    /// <summary>
    /// State["records"] must hold exactly one entry, since Single throws otherwise; the array named
    /// here is read from that entry's value.
    /// </summary>
    static JsonArray Records(GameRun run, string name) => (JsonArray)((JsonObject)run.State["records"]).Single().Value[name];

    /// <summary>
    /// Reduces each transaction record's body to (action, value, currency_type) so a test can
    /// compare the whole sequence in order.
    /// </summary>
    static (string, int, string)[] Transactions(GameRun run) => Records(run, "transactions")
        .Select(r => ((string)r["body"]["action"], (int)r["body"]["value"], (string)r["body"]["currency_type"])).ToArray();

    [Fact]
    public void TalkingToTheVillagerOpensTheStoreThatBuysAndSellsFrozenWithoutHud()
    {
        using var run = new GameRun();
        // The "hold Left" and "where" pair after the store opens proves the player stays frozen,
        // because the expected position does not change.
        var output = Play(run, "goto CoinStack", "goto Sword", "goto Villager", "key Interact", "key Interact", "hold Left 0.3", "where", "show",
            "click BuyButton", "click Poción", "click Poción", "click Pan", "show", "click SellListButton", "show", "click Poción", "wait 0.1",
            "click ExitListButton", "key I", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("> where\nplayer: (-6.00, 3.00)", output);
        Assert.Contains("button BuyButton", screens[0]);
        Assert.DoesNotContain("TimeText", screens[0]);
        Assert.Contains("text ItemName: Poción\ntext ItemPrice: 2", screens[1]);
        // With 1 coin left after two potions at 2 each (5 − 2 − 2), Pan at 3 is not bought, so the
        // screen reports the missing coins and LeftMoney +2, which is 3 − 1.
        Assert.Contains("text ItemName: Pan\ntext ItemPrice: 3\ntext ItemAction: Comprar\nimage ItemImage: Pan\ntext MissingCoins: Monedas\ntext LeftMoney: +2", screens[1]);
        Assert.Contains("text ItemName: Poción", screens[2]);
        Assert.DoesNotContain("ItemName: Espada", screens[2]); // the sword is not for sale
        Assert.Contains("text CoinsText: 3", screens[3]);
        // Two potions were bought and one was sold back, so one is left; 1 coin plus the sale's 2
        // gives the 3 coins above.
        Assert.Contains("inventory KoalaMainInventory: [0] Espada x1 | [1] Poción x1 | [2] -", screens[3]);
        // Trace: picking up the stack gives 5, the two potions cost 2 each, the Pan click is
        // refused, and selling a potion pays 2.
        Assert.Equal(new[] { ("CashIn", 5, "Common"), ("CashOut", 2, "Common"), ("CashOut", 2, "Common"), ("CashIn", 2, "Common") }, Transactions(run));
        var articles = Records(run, "articles").Where(r => (string)r["body"]?["id_game"] == "Potion" || ((string)r["query"] ?? "").Contains("Potion")).ToList();
        // A record with no method counts as POST, so the two purchases and the one sale map to
        // POST, POST, DELETE.
        Assert.Equal(new[] { "POST", "POST", "DELETE" }, articles.Select(r => (string)r["method"] ?? "POST"));
    }

    [Fact]
    public void AfterANightTheStoreAsksTheDayOnePrice()
    {
        using var run = new GameRun();
        // The first store visit prices day zero. The long wait lets a night pass before the store
        // is reopened.
        var screens = GameRun.Screens(Play(run, "lua ShowStore()", "click BuyButton", "show", "click ExitListButton", "wait 2.1", "click CloseInstructionsButton", "wait 660",
            "lua ShowStore()", "click BuyButton", "show"));
        Assert.Contains("text ItemName: Poción\ntext ItemPrice: 2", screens[0]);
        // base price + floor(base × day × 0.5)
        Assert.Contains("text ItemName: Poción\ntext ItemPrice: 3", screens[1]);
        // Pan follows the same rule: 3 + floor(3 × 1 × 0.5) = 3 + 1 = 4. Poción gives 2 + floor(2
        // × 1 × 0.5) = 3.
        Assert.Contains("text ItemName: Pan\ntext ItemPrice: 4", screens[1]);
    }

    [Fact]
    public void TheExchangeBuysAndSellsOrcCoinsAtItsRateThenLetsThePlayerGo()
    {
        using var run = new GameRun();
        // The position check while the exchange is open proves the player is frozen; the check
        // after closing proves he is free again.
        var output = Play(run, "goto CoinStack", "goto OrcExchanger", "key Interact", "hold Left 0.3", "where", "show",
            "click ExchangeBuyButton", "click ExchangeBuyButton", "show", "click ExchangeSellButton", "click ExchangeSellButton", "show",
            "click ExchangeCloseButton", "hold Left 0.3", "where", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("> where\nplayer: (-12.00, 0.00)", output);
        Assert.Contains("text ExchangeCoins: 5\ntext ExchangeOrcCoins: 0", screens[0]);
        Assert.Contains("text ExchangeCoins: 0\ntext ExchangeOrcCoins: 1", screens[1]); // the second buy had no coins to pay
        Assert.Contains("text ExchangeCoins: 5\ntext ExchangeOrcCoins: 0", screens[2]); // the second sale had no orc coin
        Assert.Matches(@"> where\nplayer: \(-13\.\d\d, 0\.00\)", output);
        Assert.DoesNotContain("ExchangeCoins", screens[3]);
        // The rate is 5 coins per orc coin each way, so refused clicks add no record.
        Assert.Equal(new[] { ("CashIn", 5, "Common"), ("CashOut", 5, "Common"), ("CashIn", 1, "Orc"), ("CashOut", 1, "Orc"), ("CashIn", 5, "Common") },
            Transactions(run));
    }

    [Fact]
    public void TheExchangeHearsNoButtonWhileItsWindowIsClosed()
    {
        using var run = new GameRun();
        // The chest's coin amount is not fixed here, so the test reads the balance from the first
        // screen instead.
        var screens = GameRun.Screens(Play(run, "goto CoinStack", "goto CoinChest", "key Interact", "wait 0.5", "lua UserInvestMoneyCharacter(\"Granjera\")",
            "show", "key I", "click PortfolioTab", "click ContributeButton", "type ContributeInput 5", "click ContributeConfirmButton", "show"));
        int coins = int.Parse(screens[0].Split("text CoinsText: ")[1].Split('\n')[0]);
        // the portfolio's confirm (a Buy) contributes its daily maximum of 2 and buys no orc coin
        Assert.Contains($"text CoinsText: {coins - 2}\ntext OrcCoinsText: 0", screens[1]);
        Assert.Contains("text ContributeMessageText: Aportaste 2", screens[1]);
        Assert.DoesNotContain("Moneda orco", screens[1]);
    }

    [Fact]
    public void TheForgeTurnsTheSwordAndCoinsIntoTheForgedSwordAndRaisesMaximumHealth()
    {
        using var run = new GameRun();
        // The first forge attempt happens before any coins are picked up, so it shows the refusal.
        // The second comes after the stack's 5 coins.
        var output = Play(run, "goto Sword", "lua ShowStore()", "click ForgeButton", "show", "click Espada", "show",
            "click CloseForgeButton", "click ExitStoreButton", "goto CoinStack", "lua ShowStore()", "click ForgeButton", "click Espada", "click ForgeItemButton",
            "show", "click CloseForgeButton", "click ExitStoreButton", "key I", "show", "key I", "goto Bed", "key Interact", "wait 1");
        var screens = GameRun.Screens(output);
        Assert.Contains("text ForgeValue: 4\nimage ForgeItemImage: Sword\ntext ForgeItemName: Espada", screens[0]);
        Assert.Contains("text ForgeState: No tienes monedas suficientes", screens[1]);
        Assert.DoesNotContain("ForgeItemButton", screens[1]);
        Assert.Contains("text ForgeState: Forjaste Espada forjada", screens[2]);
        // Forging costs the ForgeValue of 4, so 5 − 4 = 1 coin is left.
        Assert.Contains("text CoinsText: 1", screens[3]);
        // The plain sword in slot 0 is consumed by the recipe.
        Assert.Contains("inventory KoalaMainInventory: [0] - |", screens[3]);
        Assert.Contains("inventory KoalaWeaponInventory: [0]* Espada forjada x1", screens[3]);
        Assert.Contains("text ProfileAttack: 20", screens[3]);
        // PlayerPrefs.json stores Player_Data as a JSON string, so it is parsed twice. The file is
        // written by sleeping in the bed at the end of the run.
        var data = JsonNode.Parse((string)JsonNode.Parse(File.ReadAllText(Path.Combine(run.DataPath, "PlayerPrefs.json")))["Player_Data"]);
        Assert.Equal(150f, (float)data["health"]); // the recipe's maximum health, healed up to it
    }

    [Fact]
    public void AfterANightASaleIsPaidThePriceThatTheSellListShows()
    {
        using var run = new GameRun();
        // The potion is bought on day zero at 2 (5 → 3 coins), then sold after the night at the
        // day-one price.
        var screens = GameRun.Screens(Play(run, "wait 2.1", "click CloseInstructionsButton", "goto CoinStack", "lua ShowStore()", "click BuyButton", "click Poción",
            "click ExitListButton", "wait 660", "lua ShowStore()", "click SellButton", "show", "click Poción", "click ExitListButton", "show"));
        Assert.Contains("text ItemName: Poción\ntext ItemPrice: 3", screens[0]);
        Assert.Contains("text CoinsText: 6", screens[1]); // 3 left after the purchase, and the 3 shown
    }

    [Fact]
    public void AForgeRowOfAnEarlierOpeningIsGoneOnceItsIngredientIsDropped()
    {
        using var run = new GameRun();
        // The forge is opened once while the sword is held, then the sword is deleted from slot 0.
        // When the forge is reopened, clicking Espada and the forge button must do nothing.
        var screens = GameRun.Screens(Play(run, "goto Sword", "goto CoinStack", "lua ShowStore()", "click ForgeButton", "click CloseForgeButton", "click ExitStoreButton",
            "key I", "click KoalaMainInventorySlot0", "key Delete", "key I", "lua ShowStore()", "click ForgeButton", "show", "click Espada", "click ForgeItemButton",
            "click CloseForgeButton", "click ExitStoreButton", "key I", "show"));
        Assert.DoesNotContain("ForgeItemName: Espada", screens[0]);
        // No coins were spent, because the forge row for the dropped sword no longer exists.
        Assert.Contains("text CoinsText: 5", screens[1]);
        Assert.Contains("inventory KoalaWeaponInventory: [0]* -", screens[1]);
    }

    [Fact]
    public void PanHealsOnceAndBoostsTheWeaponForItsTime()
    {
        using var run = new GameRun();
        // Slot 0 holds the sword and slot 1 the bought Pan, since the sword is picked up before
        // the purchase.
        var screens = GameRun.Screens(Play(run, "wait 2.1", "click CloseInstructionsButton", "goto CoinStack", "goto Sword", "lua ShowStore()", "click BuyButton", "click Pan", "click ExitListButton",
            "key I", "click KoalaMainInventorySlot0", "key Home", "click KoalaMainInventorySlot1", "key End", "key I", "key I", "wait 1", "show",
            "key I", "wait 3", "key I", "show"));
        Assert.Contains("bar HealthBar: 0.70", screens[0]);
        Assert.Contains("inventory KoalaMainInventory: [0] - | [1] - |", screens[0]);
        Assert.Contains("text ProfileAttack: 15", screens[0]);
        // Attack is boosted to 15 one second after eating and back to 10 three seconds later, so
        // the boost ends somewhere between those times.
        Assert.Contains("text ProfileAttack: 10", screens[1]);
    }

    [Fact]
    public void ASecondPanWhileTheFirstBoostsLeavesTheAttackAsItWasOnceTheBoostEnds()
    {
        using var run = new GameRun();
        // The chest supplies enough coins for two Pans, and End is pressed twice to eat both while
        // the first boost is still running.
        var screens = GameRun.Screens(Play(run, "wait 2.1", "click CloseInstructionsButton", "goto CoinStack", "goto CoinChest", "key Interact", "wait 0.5", "goto Sword",
            "lua ShowStore()", "click BuyButton", "click Pan", "click Pan", "click ExitListButton", "key I", "click KoalaMainInventorySlot0", "key Home",
            "click KoalaMainInventorySlot1", "key End", "key End", "key I", "wait 4", "key I", "show"));
        Assert.Contains("inventory KoalaMainInventory: [0] - | [1] - |", screens[0]);
        // After the boosts end, attack is 10 again rather than a value left over from the overlap.
        Assert.Contains("text ProfileAttack: 10", screens[0]);
    }
}

/// <summary>The profile's attack and the forged weapon's reset, on objects made in this process (alone, as they share the player's lists).</summary>
[Collection("Player in this process")]
public class ProfileAndForgedWeaponTests
{
    [Fact]
    public void TheProfileKeepsItsAttackTextForAWeaponThatIsNotMelee()
    {
        // A projectile weapon is equipped so that UpdateInformation has no melee damage to show.
        var hands = new GameObject("Player").AddComponent<MoreMountains.TopDownEngine.CharacterHandleWeapon>();
        hands.ChangeWeapon(new GameObject("Sling").AddComponent<MoreMountains.TopDownEngine.ProjectileWeapon>(), "Sling");
        var holder = new GameObject("Profile");
        // The holder is deactivated before the profile is added, so the profile's Awake does not
        // run before its fields are filled.
        holder.SetActive(false);
        var profile = holder.AddComponent<CashProfileController>();
        var attack = new GameObject("ProfileAttack").AddComponent<UnityEngine.UI.Text>();
        attack.text = "10";
        SceneFile.Set(profile, "currentWeapon", hands);
        SceneFile.Set(profile, "attackText", attack);
        profile.UpdateInformation();
        Assert.Equal("10", attack.text);
        UnityEngine.Object.DestroyImmediate(hands.gameObject);
        UnityEngine.Object.DestroyImmediate(holder);
        UnityEngine.Object.DestroyImmediate(attack.gameObject);
    }

    [Fact]
    public void AWeaponNeverForgedResetsToItsDamageAndAForgedOneBack()
    {
        // The min and max damage start at 10, and both forge multipliers are 2.
        var melee = new GameObject("Blade").AddComponent<MoreMountains.TopDownEngine.MeleeWeapon>();
        melee.MinDamageCaused = melee.MaxDamageCaused = 10;
        var item = ScriptableObject.CreateInstance<InventoryWeaponExtended>();
        item.EquippableWeapon = melee;
        item.weaponForgedMinDamageMultiplier = item.weaponForgedMaxDamageMultiplier = 2;
        // This reset runs on a weapon that was never forged, and the later assertion expects the
        // damage to stay at 10.
        item.RestartWeaponForged();
        item.ForgeWeapon(null);
        // Forging multiplies the damage: 10 × 2 = 20.
        Assert.Equal(20, melee.MinDamageCaused);
        item.RestartWeaponForged();
        Assert.Equal((10f, 10f), (melee.MinDamageCaused, melee.MaxDamageCaused));
        UnityEngine.Object.DestroyImmediate(melee.gameObject);
    }
}
