/*
 * Plays the onboarding tutorial on the level scenes. Hints reduces each show to the comma-joined
 * ids of its OnBoardingHint texts, or "-" when there are none, so each test compares one short
 * sequence. Level 1's chain is driven by real moves, purchases and inventory clicks. The
 * independent steps are driven by Lua calls to ActivateStepFromDialogue and CloseStepFromDialogue,
 * and the investment and bank steps by setting dialogue variables. Some tests play level 1 and
 * then level 2 on the same GameRun.
 */
using System.Text.RegularExpressions;

/// <summary>The onboarding tutorials: level 1's steps (the chain that the intro's end starts, the ones that dialogue Lua
/// starts) and level 2's bank step, played on the level scenes by a signed-in user.</summary>
public class OnBoardingTests
{
    const string Level1 = "GarsaTo_Dev_Level1";

    /// <summary>The ids of the hints that each screen shows, "-" for none.</summary>
    static string[] Hints(string output) => GameRun.Screens(output)
        .Select(s => string.Join(",", Regex.Matches(s, @"text OnBoardingHint(\d+):").Select(m => m.Groups[1].Value)) is var ids && ids != "" ? ids : "-")
        .ToArray();

    static string PlayLevel1(GameRun run, params string[] commands) => run.PlaySignedIn(Level1, GameRun.CloseInstructions.Concat(commands).ToArray());

    [Fact]
    public void TheIntrosEndStartsMoveThenTheInventoryAndPanStepsThenTheQuestStartsTheMapSteps()
    {
        using var run = new GameRun();
        // Thirteen shows give thirteen entries. Hint 0 appears first and changes to 25 once the
        // player moves, then 1 after the wait, and then 2, 3 and 4 across the inventory, slot and
        // End key actions. Closing the inventory shows nothing, the quest change shows 5, and the
        // map gives 6, 7, 23 and 24 as it opens, waits and has its missions clicked, with nothing
        // once it closes.
        var output = PlayLevel1(run, "show", "hold Left 0.3", "show", "wait 4.5", "show",
            "goto CoinStack", "lua ShowStore()", "click BuyButton", "click Pan", "click ExitListButton",
            "key I", "show", "click KoalaMainInventorySlot1", "click KoalaMainInventorySlot0", "show", "key End", "wait 1.2", "show",
            "key I", "wait 0.5", "show", "lua SetQuestState(\"SlimCows\", \"returnToNPC\")", "show",
            "key SwitchWeapon", "wait 0.6", "show", "wait 4.5", "show", "wait 6", "show", "click MissionsButton", "wait 2.2", "show",
            "key SwitchWeapon", "wait 1", "show");
        Assert.Equal(new[] { "0", "25", "1", "2", "3", "4", "-", "5", "6", "7", "23", "24", "-" }, Hints(output));
        Assert.DoesNotContain("[error]", output); // the empty slot's click is no "Pan"
        Assert.DoesNotContain("StorageIcon", GameRun.Screens(output).Last()); // closing the inventory step leaves other tweens (the saved icons hiding) running
    }

    [Fact]
    public void DialogueStartsAndClosesTheIndependentStepsAndLogsAnInvalidOne()
    {
        using var run = new GameRun();
        // Step 1 shows 11, which is gone 4.5 seconds later. Step 2 shows 8 until
        // CloseStepFromDialogue. Index 7 shows no hint and logs an error line instead.
        var output = PlayLevel1(run, "lua ActivateStepFromDialogue(1)", "show", "wait 4.5", "show",
            "lua ActivateStepFromDialogue(2)", "show", "lua CloseStepFromDialogue()", "wait 0.5", "show", "lua ActivateStepFromDialogue(7)");
        Assert.Equal(new[] { "11", "-", "8", "-" }, Hints(output));
        Assert.Contains("[error] Invalid independent step index: 7", output);
    }

    [Fact]
    public void TheTeleportStepStartedTwiceShowsTheArrivalHintOnce()
    {
        using var run = new GameRun();
        // Step 2 is started twice before the teleport to the lake, yet the single show lists 9
        // only once.
        var output = PlayLevel1(run, "goto TeleportLago", "key Interact", "click CloseTeleportButton", "lua ActivateStepFromDialogue(2)",
            "lua ActivateStepFromDialogue(2)", "goto TeleportBosque", "key Interact", "click TeleportButtonLago", "wait 1.7", "show");
        Assert.Equal(new[] { "9" }, Hints(output));
    }

    [Fact]
    public void TheMoveStepPlayedAgainWaitsForANewMove()
    {
        using var run = new GameRun();
        // The Left move happens before step 0 is replayed, so the replayed step shows 0 and only
        // moves on to 25 after the later Right move.
        var output = PlayLevel1(run, "hold Left 0.3", "wait 0.5", "lua ActivateStepFromDialogue(0)", "wait 0.5", "show", "hold Right 0.3", "show");
        Assert.Equal(new[] { "0", "25" }, Hints(output));
    }

    [Fact]
    public void StepsPlayedAgainShowTheirOwnHints()
    {
        using var run = new GameRun();
        // The first chain is played to its end with no shows. The shows that follow expect
        // replayed step 0 to give 0 and then 25, step 2 after a closed step 1 to give 8, the
        // teleport to give 9, and step 2 started again after a close to give 8 once more.
        var output = PlayLevel1(run, "hold Left 0.3", "wait 4.5", "goto CoinStack", "lua ShowStore()", "click BuyButton", "click Pan",
            "click ExitListButton", "key I", "click KoalaMainInventorySlot1", "click KoalaMainInventorySlot0", "key End", "wait 1.2", "key I",
            "lua ActivateStepFromDialogue(0)", "wait 0.5", "show", "hold Right 0.3", "show", "wait 4.5", "show", // the chain is not restarted
            "goto TeleportColina", "key Interact", "click CloseTeleportButton", "lua ActivateStepFromDialogue(1)", "wait 1", "lua CloseStepFromDialogue()",
            "wait 0.5", "lua ActivateStepFromDialogue(2)", "wait 3", "show", // the closed interaction's timer hides nothing
            "goto TeleportBosque", "key Interact", "click TeleportButtonColina", "wait 1.7", "show", "wait 4", "lua CloseStepFromDialogue()",
            "wait 0.5", "lua ActivateStepFromDialogue(2)", "show");
        Assert.Equal(new[] { "0", "25", "-", "8", "9", "8" }, Hints(output));
    }

    [Fact]
    public void AttackingEndsTheAttackStepAndClosingItThenShowsNothing()
    {
        using var run = new GameRun();
        // The sword is picked up and placed before step 3 starts, so Shoot can attack. Hint 10
        // shows, the attack clears it, and the later close shows nothing.
        var output = PlayLevel1(run, "goto Sword", "key I", "click KoalaMainInventorySlot0", "key Home", "key I",
            "lua ActivateStepFromDialogue(3)", "wait 0.5", "show", "key Shoot", "wait 0.5", "show", "wait 1", "lua CloseStepFromDialogue()", "wait 0.5", "show");
        Assert.Equal(new[] { "10", "-", "-" }, Hints(output));
    }

    [Fact]
    public void TheInvestmentsStepShowsItsHintsInOrder()
    {
        using var run = new GameRun();
        // The variable gives 13 and the inventory 14. The portfolio tab gives 18, and six timed
        // waits give 19 to 22, then 26 and 27. The contribute flow gives 28, and six more seconds
        // clear it.
        var output = PlayLevel1(run, "goto CoinStack", "lua UserInvestMoneyCharacter(\"Granjera\")", "lua ActivateStepFromDialogue(4)", "show",
            "lua Variable['BobbyInvest'] = true", "wait 1.2", "show", "key I", "wait 0.6", "show", "click PortfolioTab", "show",
            "wait 7.6", "show", "wait 7", "show", "wait 7", "show", "wait 7", "show", "wait 7", "show", "wait 7", "show",
            "click SelectButton", "click ContributeButton", "click ContributeConfirmButton", "wait 0.6", "show", "wait 6", "show");
        Assert.Equal(new[] { "12", "13", "14", "18", "19", "20", "21", "22", "26", "27", "28", "-" }, Hints(output));
    }

    [Fact]
    public void AFalseValueBeforeTheTrueOneLeavesTheInvestmentsAndBankStepsOnTheirNextHints()
    {
        using var run = new GameRun();
        // A false value set before the true one still lets the step advance: true gives 13, not 12
        // again. Level 2 then needs Bank set false and then true to show hint 2.
        var output = PlayLevel1(run, "goto CoinStack", "lua UserInvestMoneyCharacter(\"Granjera\")", "lua ActivateStepFromDialogue(4)",
            "lua Variable['BobbyInvest'] = false", "wait 0.1", "lua Variable['BobbyInvest'] = true", "wait 1.2", "show", "key I", "wait 0.6", "show",
            "goto Bed", "key Interact", "wait 1");
        Assert.Equal(new[] { "13", "14" }, Hints(output));
        output = run.Play("GarsaTo_Dev_Level2", "goto Banquero", "key Interact", "lua Variable['Bank'] = false", "wait 0.1",
            "lua Variable['Bank'] = true", "wait 1.2", "show");
        Assert.Equal(new[] { "2" }, Hints(output));
    }

    [Fact]
    public void TheBankersStepFollowsBankSelectAndMortgageAndClosingTheBankEndsIt()
    {
        using var run = new GameRun();
        // This first level 1 run gives the character money to invest and ends at the bed. The
        // level 2 runs that follow use the same GameRun.
        run.PlaySignedIn(Level1, "goto CoinStack", "lua UserInvestMoneyCharacter(\"Granjera\")", "goto Bed", "key Interact", "wait 1");
        // Meeting the banker shows 0, and setting Bank to true shows 2. BankLoan is then called
        // before the clicks that each test adds.
        string[] Talk(params string[] then) => new[] { "goto Banquero", "key Interact", "show", "lua Variable['Bank'] = true", "wait 1.2", "show", "lua BankLoan(0, 0)" }.Concat(then).ToArray();
        // Select gives 3 and Mortgage gives 4, and six seconds later nothing remains. A fresh
        // level 2 run then shows that closing the bank after hint 2 ends the step.
        var output = run.Play("GarsaTo_Dev_Level2", Talk("click SelectButton", "show", "click MortgageButton", "wait 0.6", "show", "wait 6", "show"));
        Assert.Equal(new[] { "0", "2", "3", "4", "-" }, Hints(output));
        output = run.Play("GarsaTo_Dev_Level2", Talk("click CloseBankButton", "wait 0.5", "show"));
        Assert.Equal(new[] { "0", "2", "-" }, Hints(output));
    }
}
