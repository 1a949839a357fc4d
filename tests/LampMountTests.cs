using System.Text.RegularExpressions;

/// <summary>Level 1's oil lamp, the player's light and the mount, run as `./play GarsaTo_Dev_Level1` does, by a signed-in user.</summary>
public class LampMountTests
{
    static string Output(params string[] commands)
    {
        using var run = new GameRun();
        return run.PlaySignedIn("GarsaTo_Dev_Level1", GameRun.CloseInstructions.Concat(commands).ToArray());
    }

    static string[] Play(params string[] commands) => GameRun.Screens(Output(commands));

    /// <summary>The lamp, picked up first, equipped from the open inventory's first slot.</summary>
    static readonly string[] EquipLamp = { "key I", "click KoalaMainInventorySlot0", "key Home" };

    static void Lit(string screen, string fuel)
    {
        Assert.Matches($"light PlayerLight: {fuel}", screen);
        Assert.Matches($"image FuelBar: fuel {fuel}", screen);
    }

    [Fact]
    public void TheLampSpendsOilToBurnDrainsRefillsFromTheNextOilAndGoesDarkWithoutOil()
    {
        var screens = Play(new[] { "goto Lamp", "goto Oil" }.Concat(EquipLamp).Concat(new[] { "show", "key I", "wait 1.1", "show", "wait 5",
            "key I", "click KoalaMainInventorySlot1", "key End", "show", "key I", "wait 7.5", "key I", "show", "key I", "wait 11", "show" }).ToArray());
        Assert.Contains("inventory KoalaMainInventory: [0]* - | [1] Aceite x1", screens[0]); // one of the two spent
        Assert.Contains("inventory KoalaLightInventory: [0] Lámpara de aceite x1", screens[0]);
        Lit(screens[0], "0.00"); // lit only after its time
        Lit(screens[1], @"0\.9\d");
        Lit(screens[2], @"0\.4\d"); // drained; above the limit, so the oil used is given back
        Assert.Contains("[1]* Aceite x1", screens[2]);
        Lit(screens[3], @"0\.9\d"); // empty, refilled from the last oil
        Assert.DoesNotContain("Aceite", screens[3]);
        Assert.Contains("light PlayerLight: 0.00", screens[4]); // empty with no oil: dark
    }

    [Fact]
    public void TheLampEquippedWithoutOilWaitsForOilAndOilUsedBelowTheLimitIsSpentToRefill()
    {
        var screens = Play(new[] { "goto Lamp" }.Concat(EquipLamp).Concat(new[] { "key I", "wait 1.5", "show", "goto Oil", "wait 1.1", "show", "wait 8",
            "key I", "click KoalaMainInventorySlot0", "key End", "wait 1", "show" }).ToArray());
        Lit(screens[0], "0.00");
        Lit(screens[1], @"0\.9\d");
        Assert.Contains("inventory KoalaMainInventory: [0]* - ", screens[2]);
        Assert.Matches(@"image FuelBar: fuel 0\.[67]\d", screens[2]); // from about 0.18, half a unit a second
    }

    [Fact]
    public void ThePlayersLightTurnsWithTheFacing()
    {
        var screens = Play("show", "hold Left 0.1", "show", "hold Up 0.1", "show");
        Assert.Equal(new[] { "270", "90", "0" }, screens.Select(s => Regex.Match(s, @"light PlayerLight: .* angle (\d+)").Groups[1].Value));
    }

    [Fact]
    public void TheMountSetsItsSpeedAndStopsTheWeaponUntilItIsUnequipped()
    {
        var output = Output(new[] { "goto Sword", "goto Mount", "key I",
            "click KoalaMainInventorySlot0", "key Home", "click KoalaMainInventorySlot1", "key Home", "key I", "hold Right 0.25", "key Shoot", "where",
            "wait 1", "key I", "click KoalaMountInventorySlot0", "key Home", "key I", "hold Right 0.25", "key Shoot", "where" });
        var wheres = output.Split("> where\n").Skip(1).Select(w => w.Split("\n>")[0]).ToArray();
        var x = wheres.Select(w => float.Parse(Regex.Match(w, @"^player: \((-[\d.]+), 2\.00\)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        Assert.InRange(x[0] + 20, 2.5f, 2.7f); // from the mount's place at 10 units a second for a quarter second
        Assert.InRange(x[1] - x[0], 1.25f, 1.35f); // the walk's 5
        Assert.DoesNotContain("DamageSensor", wheres[0]);
        Assert.Contains("DamageSensor", wheres[1]);
    }
}

/// <summary>The mount item's rules, on objects made in this process.</summary>
[Collection("Player in this process")]
public class MountItemTests
{
    [Fact]
    public void AMountInAnInventoryWithNoOwnerEquipsAndUnequipsLeavingTheAbilitiesAlone()
    {
        var stable = new UnityEngine.GameObject("Stable").AddComponent<MoreMountains.InventoryEngine.Inventory>();
        stable.PlayerID = "Rider";
        var mount = UnityEngine.ScriptableObject.CreateInstance<MountsInventory>();
        mount.TargetInventoryName = mount.TargetEquipmentInventoryName = "Stable";
        var abilities = UnityEngine.ScriptableObject.CreateInstance<MountsAbilitiesDataSO>();
        abilities.abilitiesData = new List<MountsAbilitiesData> { new() { ability = "CharacterHandleWeapon" } };
        UnityEngine.SceneFile.Set(mount, "characterAbilities", abilities);
        UnityEngine.SceneFile.Set(mount, "desactivateAbilities", true);
        Assert.True(mount.Equip("Rider"));
        Assert.True(mount.UnEquip("Rider"));
        UnityEngine.Object.DestroyImmediate(stable.gameObject);
    }
}
