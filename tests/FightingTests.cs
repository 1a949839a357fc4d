using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>Fighting on the first level (the orc, its loot, the death loot, the boss and its patrol, thrown projectiles),
/// run as `./play GarsaTo_Dev_Level1` does, by a signed-in user.</summary>
public class FightingTests
{
    static string Play(GameRun run, params string[] commands) =>
        run.PlaySignedIn("GarsaTo_Dev_Level1", GameRun.CloseInstructions.Concat(commands).ToArray());

    /// <summary>
    /// The state's "records" object must hold exactly one user, or Single throws. A missing array
    /// named `name` becomes an empty one. Only each record's "body" is returned.
    /// </summary>
    static JsonNode[] Records(GameRun run, string name) =>
        ((JsonArray)((JsonObject)run.State["records"]).Single().Value[name] ?? new JsonArray()).Select(r => r["body"]).ToArray();

    /// <summary>The sword picked up and equipped; `use` also uses it, which sets the attack level to its damage.</summary>
    static string[] Sword(bool use) => use
        ? new[] { "goto Sword", "key I", "click KoalaMainInventorySlot0", "key Home", "click KoalaWeaponInventorySlot0", "key End", "key I" }
        : new[] { "goto Sword", "key I", "click KoalaMainInventorySlot0", "key Home", "key I" };

    /// <summary>The object's position in the nth `where` line that lists it, to the printed hundredth.</summary>
    static (decimal x, decimal y) At(string output, string name, int nth = 0)
    {
        // The leading "\n" anchors the name at the start of a line, so "Orc" cannot match inside a
        // longer object name. nth counts matches in output order and throws if there are fewer.
        var m = Regex.Matches(output, "\n" + Regex.Escape(name) + @": \((-?[\d.]+), (-?[\d.]+)\)")[nth];
        // Invariant culture makes "-8.00" parse with '.' as the decimal point on any machine.
        // decimal keeps the printed hundredths exact, so equality checks like px - 0.75m hold.
        return (decimal.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), decimal.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The sword is equipped but not used at first, so the first hit uses the save's attack level.
    /// The weapon slot click and End then use it, and the next two hits carry its damage.
    /// </summary>
    [Fact]
    public void TheSwordHitsTheChasingOrcWithTheAttackLevelAndKnockbackAndTwoFullHitsKillIt()
    {
        using var run = new GameRun();
        var output = Play(run, Sword(false).Concat(new[] { "goto Orc", "wait 0.5", "show", "key Shoot", "wait 0.3", "where",
            "key I", "click KoalaWeaponInventorySlot0", "key End", "key I", "wait 2.5", "key Shoot", "wait 2.5", "key Shoot", "wait 0.3", "where" }).ToArray());
        // screens[0] is taken half a second after reaching the orc, before any hit.
        var screens = GameRun.Screens(output);
        Assert.Contains("bar HealthBar: 0.55", screens[0]); // the orc came and hit the player (60 - 5)
        // the save's attack level (a new game's 2), then the used sword's weaponDamage
        Assert.Equal(new[] { "2", "10", "10" }, Regex.Matches(output, @"\[log\] Enemy 'Orc' is damaged in (\d+) points").Select(m => m.Groups[1].Value));
        Assert.True(At(output, "Orc").x > 31, "the orc is knocked back"); // from the player at (30, 0)
        // Only the text after the last `where` echo is searched: no Orc line there means the two
        // 10-point hits killed it.
        Assert.DoesNotContain("\nOrc: ", output.Substring(output.LastIndexOf("> where")));
    }

    [Fact]
    public void TheOrcInLineWithThePlayerBelowItComesDownAndHits()
    {
        using var run = new GameRun();
        // Holding Down moves the player below the orc, in line with it.
        var output = Play(run, "goto Orc", "hold Down 0.5", "wait 0.5", "show", "wait 2", "where", "show");
        var screens = GameRun.Screens(output);
        // The orc's y ends within half a unit above the player's, or lower, so it moved down
        // toward the player.
        Assert.True(At(output, "Orc").y < At(output, "player").y + 0.5m, "the orc closes the gap below it");
        // The health bar text differs between the screen before and the one two seconds later, so
        // the orc hit in between.
        Assert.NotEqual(Regex.Match(screens[0], "HealthBar: .*").Value, Regex.Match(screens[1], "HealthBar: .*").Value);
    }

    [Fact]
    public void AfterALoadTheEquippedSwordHitsWithTheSavedAttackLevel()
    {
        using var run = new GameRun();
        // Not signed in. The second Play starts a new game process on the same DataPath, so the
        // attack level of 10 can only come from what the first run left in that folder.
        run.Play("GarsaTo_Dev_Level1", Sword(true).Concat(new[] { "goto Bed", "key Interact", "wait 1" }).ToArray());
        Assert.Contains("[log] Enemy 'Orc' is damaged in 10 points", run.Play("GarsaTo_Dev_Level1", "goto Orc", "key Shoot"));
    }

    [Fact]
    public void AKilledOrcGivesItsOrcCoinsThenDropsItsItemAndPaysAndTheServerGetsTheWinAndTheTransactions()
    {
        using var run = new GameRun();
        // Sword(true) makes each hit 10. screens[0] is right after the second hit, screens[1] is
        // two seconds later, and screens[2] is after walking to the dropped loot.
        var output = Play(run, Sword(true).Concat(new[] { "goto Orc", "wait 0.3", "key Shoot", "wait 2.5", "key Shoot", "wait 0.3", "show",
            "wait 2", "where", "show", "goto OrcLoot(Clone)", "wait 0.1", "show" }).ToArray());
        var screens = GameRun.Screens(output);
        // The orc coins are credited at once, while the common coins are still 0 on the same
        // screen.
        Assert.Contains("text OrcCoinsText: 2", screens[0]);
        Assert.Contains("text CoinsText: 0", screens[0]);
        Assert.Contains("text CoinsText: 3", screens[1]);
        Assert.Contains("\nOrcLoot(Clone): (", output);
        Assert.Contains("text AlertText: Recibiste X1 Poción", screens[2]);
        // Exactly one action record is expected; Single fails on none or more.
        Assert.Equal(("Fight", "Win"), Records(run, "actions").Select(a => ((string)a["type"], (string)a["action"])).Single());
        // Order matters: the orc coins are cashed in before the common coins.
        Assert.Equal(new[] { ("CashIn", "Enemy", "Orc", 2), ("CashIn", "Enemy", "Common", 3) },
            Records(run, "transactions").Select(t => ((string)t["action"], (string)t["entity"], (string)t["currency_type"], (int)t["value"])));
    }

    [Fact]
    public void TheDeadPlayersCoinsLieInOnePickupThatWaitsForTheRevivedPlayer()
    {
        using var run = new GameRun();
        // Touching CoinStack gives 5 coins. Standing at the orc for 6.5 seconds lets it kill the
        // player. Then the player waits two seconds and walks to the pickup.
        var output = Play(run, "goto CoinStack", "goto Orc", "wait 6.5", "where", "show", "wait 2", "where", "show",
            "goto CoinPickup(Clone)", "wait 0.1", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("bar HealthBar: 0.00", screens[0]);
        Assert.Contains("\nCoinPickup(Clone): (30.00, 0.00)", output); // where the orc killed the player
        Assert.Contains("text CoinsText: 0", screens[0]);
        Assert.Contains("> where\nplayer: (0.00, 0.00)", output); // back at the spawn point
        Assert.Contains("text CoinsText: 0", screens[1]);
        Assert.Contains("text CoinsText: 5", screens[2]);
        // The 5 coins go in, out at death, and in again from the pickup.
        Assert.Equal(new[] { ("CashIn", 5), ("CashOut", 5), ("CashIn", 5) },
            Records(run, "transactions").Select(t => ((string)t["action"], (int)t["value"])));
    }

    [Fact]
    public void TheBossWakesAppearsSummonsIsHitOnceTheMinionsAreDeadSummonsAgainAndSleepsWhenThePlayerRevives()
    {
        using var run = new GameRun();
        // Holding Left from BossArea approaches the boss. Each minion is hit once with the used
        // sword. Two hits then go to the boss from just above BossArea. After that the player
        // waits among the minions and finally approaches again.
        var output = Play(run, Sword(true).Concat(new[] { "goto BossArea", "hold Left 0.5", "where", "wait 2", "where",
            "goto Minion(Clone)", "key Shoot", "wait 1", "goto Minion(Clone)", "key Shoot", "wait 1", "where",
            "goto BossArea", "hold Up 0.25", "key Shoot", "wait 1", "where", "key Shoot", "wait 1", "where",
            "goto BossArea", "wait 5", "where", "goto BossArea", "hold Left 0.5", "where" }).ToArray());
        // Splits the output at each `where` echo and cuts every chunk at the next prompt. The
        // appended "\n>" gives the last chunk a prompt to stop at, so IndexOf never returns -1.
        var wheres = (output + "\n>").Split("> where\n").Skip(1).Select(w => w.Substring(0, w.IndexOf("\n>", StringComparison.Ordinal))).ToArray();
        // Counts the minion lines in the listing of the i-th `where`.
        int Minions(int i) => Regex.Matches(wheres[i], "Minion\\(Clone\\)").Count;
        Assert.StartsWith("player: (-30.00, -11.00)", wheres[0]); // frozen while it appears
        Assert.Equal(0, Minions(0));
        Assert.Equal(2, Minions(1)); // summoned in its area
        Assert.Equal(0, Minions(2)); // killed
        Assert.Equal(0, Minions(3)); // one hit: still vulnerable
        Assert.Equal(2, Minions(4)); // the second hit: summoning again
        Assert.StartsWith("player: (0.00, 0.00)", wheres[5]); // killed by the minions, revived at the spawn point
        Assert.StartsWith("player: (-30.00, -11.00)", wheres[6]); // asleep again: approaching freezes the player again
    }

    [Fact]
    public void ThePlayersReviveClearsTheMinionsOfTheBossesLastRound()
    {
        using var run = new GameRun();
        // No sword: the player only waits in the boss area until the minions come and kill it.
        var output = Play(run, "goto BossArea", "wait 3", "where", "wait 2", "show", "wait 3", "where");
        // The split does not trim, so each part runs up to the next `where` echo; wheres[2] is the
        // tail after the last one.
        var wheres = output.Split("> where\n");
        Assert.Equal(2, Regex.Matches(wheres[1], "Minion\\(Clone\\)").Count); // summoned in its area
        Assert.Contains("bar HealthBar: 0.00", GameRun.Screens(output)[0]); // killed by the minions
        Assert.StartsWith("player: (0.00, 0.00)", wheres[2]); // revived at the spawn point
        Assert.DoesNotContain("Minion", wheres[2]);
    }

    [Fact]
    public void ThePatrolSendsASpottedPlayerBackToTheSpawnAndRestsAfterTwoLaps()
    {
        using var run = new GameRun();
        // Timing: spotted at once, then back at the patrol 6 seconds later while it rests, then
        // back again 4 seconds after that.
        var output = Play(run, "goto BossPatrol", "wait 0.1", "where", "wait 6", "goto BossPatrol", "wait 0.5", "where",
            "wait 3.5", "goto BossPatrol", "wait 0.1", "where");
        // Takes the player line that directly follows each `where` echo and joins its two numbers
        // as "x,y".
        var players = Regex.Matches(output, @"> where\nplayer: \((-?[\d.]+), (-?[\d.]+)\)").Select(m => m.Groups[1].Value + "," + m.Groups[2].Value).ToArray();
        // Spotted: sent to the spawn point.
        Assert.Equal("0.00,0.00", players[0]);
        Assert.NotEqual("0.00,0.00", players[1]); // resting after two laps: not spotted
        Assert.Equal("0.00,0.00", players[2]); // patrolling again
    }

    [Fact]
    public void ThePlayersWeaponFollowsItsFacingAndTheBossesRockFliesWestForItsThrowingTime()
    {
        using var run = new GameRun();
        // Sword(false) only equips the sword. A short Left or Up press sets the facing before each
        // shot. The three rock positions are taken 2.5, 3.5 and 4.5 seconds into the boss area.
        var output = Play(run, Sword(false).Concat(new[] { "hold Left 0.1", "key Shoot", "where", "wait 1", "hold Up 0.1", "key Shoot", "where",
            "goto BossArea", "wait 2.5", "where", "wait 1", "where", "wait 1", "where" }).ToArray());
        var (px, py) = At(output, "player", 0);
        // Facing left puts the damage sensor 0.75 to the left of the player.
        Assert.Equal((px - 0.75m, py), At(output, "DamageSensor", 0));
        (px, py) = At(output, "player", 1);
        // Facing up puts it 0.75 above.
        Assert.Equal((px, py + 0.75m), At(output, "DamageSensor", 1));
        var rock = Enumerable.Range(0, 3).Select(i => At(output, "BossRock(Clone)", i)).ToArray();
        // Every sampled rock position keeps y = -8, so it flies on a horizontal line.
        Assert.All(rock, r => Assert.Equal(-8m, r.y));
        Assert.InRange(rock[0].x, -33.5m, -31.5m); // in flight, from the boss's side at x = -31
        Assert.InRange(rock[1].x, -34.1m, -33.9m); // one second at speed 3
        Assert.Equal(rock[1], rock[2]); // stopped
    }
}

/// <summary>
/// DisableParallelization keeps the tests in this collection from running in parallel with any
/// other tests. The class only carries the attribute.
/// </summary>
[CollectionDefinition("Player in this process", DisableParallelization = true)]
public class InThisProcess { }

/// <summary>The patrol path's rules, on objects made in this process (alone, as they share the player's lists).</summary>
[Collection("Player in this process")]
public class PatrolPathTests
{
    [Fact]
    public void APathKeepsItsOwnPointsWhenItsReferencePathHasNoneOrNoListAndReportsEachLap()
    {
        // Created in this process, with no scene.
        var path = new UnityEngine.GameObject("Path").AddComponent<MMPathMovementExtended>();
        path.PathElements = new List<MoreMountains.Tools.MMPathMovementElement>
            { new() { PathElementPosition = UnityEngine.Vector3.zero }, new() { PathElementPosition = UnityEngine.Vector3.right } };
        // The list object is kept so Assert.Same checks identity, not just equal contents.
        var own = path.PathElements;
        // The first case is a reference path whose list is empty.
        path.ReferenceMMPath = new UnityEngine.GameObject("Reference").AddComponent<MoreMountains.Tools.MMPath>();
        path.ReferenceMMPath.PathElements = new List<MoreMountains.Tools.MMPathMovementElement>();
        path.Initialization();
        Assert.Same(own, path.PathElements);
        // The second case is a reference path with no list at all.
        path.ReferenceMMPath.PathElements = null;
        path.Initialization();
        Assert.Same(own, path.PathElements);

        int laps = 0;
        // ActivateDecision counts laps.
        path.ActivateDecision += () => laps++;
        var points = path.GetPathEnumerator();
        for (int i = 0; i < 5; i++) points.MoveNext(); // 0, 1, 0, 1, 0: back at the first point twice
        Assert.Equal(2, laps);
        // DestroyImmediate removes the objects at once, so nothing is left behind for later tests
        // in the process.
        UnityEngine.Object.DestroyImmediate(path.ReferenceMMPath.gameObject);
        UnityEngine.Object.DestroyImmediate(path.gameObject);
    }
}

/// <summary>The enemies' and the fighter's abilities, on objects made in this process.</summary>
[Collection("Player in this process")]
public class FightingAbilityTests
{
    [Fact]
    public void ABrainWhoseStatesHaveNoAnimationDataEntersItsFirstState()
    {
        var go = new GameObject("Brute");
        go.AddComponent<Character>();
        var brain = go.AddComponent<AIBrain>();
        var animation = go.AddComponent<AIActionAnimationHandler>();
        // The only animation entry names a state, Sleeping, that the brain does not have.
        SceneFile.Set(animation, "animationData", new List<AnimationStateData> { new() { stateName = "Sleeping" } });
        brain.States = new List<AIState> { new() { StateName = "Idle", Actions = { animation } } };
        // Even with that unmatched entry, the reset must land in the first listed state.
        brain.ResetBrain();
        Assert.Equal("Idle", brain.CurrentState.StateName);
        UnityEngine.Object.DestroyImmediate(go);
    }

    [Fact]
    public void ACreatorDisabledWhileCreatingCreatesAgainOnceEnabled()
    {
        var go = new GameObject("Summoner");
        var create = go.AddComponent<CharacterCreateElements>();
        var area = new GameObject("Area").transform;
        // Created elements are expected under this transform, which the final childCount reads.
        SceneFile.Set(create, "areaCreateCollider", area);
        SceneFile.Set(create, "elementToCreate", new GameObject("Element").transform);
        SceneFile.Set(create, "maxCreationElement", 2);
        SceneFile.Set(create, "timeCreating", 0.1f);
        // timeScale is process-wide, so it is set here rather than taken from whatever an earlier
        // test left.
        Time.timeScale = 1;
        create.CreateElements();
        go.SetActive(false); // e.g. killed before it respawns
        go.SetActive(true);
        create.CreateElements();
        // Thirty frames give the 0.1-second creation time room to pass.
        for (int i = 0; i < 30; i++) Player.Frame();
        // Exactly the maximum of 2: the two CreateElements calls together create no more than
        // maxCreationElement.
        Assert.Equal(2, area.childCount);
        UnityEngine.Object.DestroyImmediate(area.gameObject);
        UnityEngine.Object.DestroyImmediate(go);
    }

    [Fact]
    public void TheFighterHearsFadesAgainAfterItsObjectIsDisabledAndEnabled()
    {
        var go = new GameObject("Fighter");
        // Deactivated first so the components' Awake and OnEnable run only after the fields below
        // are set, when the object is activated.
        go.SetActive(false);
        var character = go.AddComponent<Character>();
        character.CharacterType = Character.CharacterTypes.Player;
        // The same PlayerID on the Character and the InputManager pairs them.
        character.PlayerID = "Fighter";
        var input = new GameObject("FighterInput").AddComponent<InputManager>();
        input.PlayerID = "Fighter";
        var battle = go.AddComponent<CharacterBattle>();
        // Both named sensors are given sensor components so CharacterBattle has each of them when
        // enabled.
        foreach (var sensor in new[] { "damageCollider", "objectInteractableCollider" })
            SceneFile.Set(battle, sensor, new GameObject(sensor).AddComponent<PhysicsEventSensor2D>());
        // Enable, disable, enable: the fade events must still reach the fighter after the second
        // enable.
        go.SetActive(true);
        go.SetActive(false);
        go.SetActive(true);
        // A fade-in must switch input detection off, and a fade-out must switch it back on.
        MMFadeInEvent.Trigger(0.3f, new MMTweenType());
        Assert.False(input.InputDetectionActive);
        MMFadeOutEvent.Trigger(0.3f, new MMTweenType());
        Assert.True(input.InputDetectionActive);
        UnityEngine.Object.DestroyImmediate(go);
        UnityEngine.Object.DestroyImmediate(input.gameObject);
    }
}
