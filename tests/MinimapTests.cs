/*
 * Checks the level's minimap in two ways: through played runs, and through one test on objects
 * built in this process. MinimapTests signs in, closes the instructions and sends keys, clicks and
 * hovers. It reads each show for the map texts and the MinimapCamera line, and each where for the
 * player's position. MinimapManagerTests wires a MinimapManager by setting its fields through
 * SceneFile.Set, then toggles the manager's object to check that room events still move the icon.
 */
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>Level 1's minimap, played as `./play GarsaTo_Dev_Level1` does by a signed-in user.</summary>
public class MinimapTests
{
    /// <summary>
    /// Open appears only while the map is open, so Contains and DoesNotContain on it tell an open
    /// map from a closed one.
    /// </summary>
    const string Level = "GarsaTo_Dev_Level1", Open = "text MinimapKingdomName: Reino del Sol";

    static string Play(GameRun run, params string[] commands) => run.PlaySignedIn(Level, GameRun.CloseInstructions.Concat(commands).ToArray());

    /// <summary>
    /// Takes the first line after each where prompt and strips the player prefix, so "player:
    /// (0.00, 0.00)" becomes "(0.00, 0.00)".
    /// </summary>
    static string[] Positions(string output) =>
        output.Split("> where\n").Skip(1).Select(s => s.Substring(0, s.IndexOf('\n')).Replace("player: ", "")).ToArray();

    /// <summary>
    /// Single fails the test if a screen has no camera line or more than one.
    /// </summary>
    static string Camera(string screen) => screen.Split('\n').Single(l => l.StartsWith("camera MinimapCamera: "));

    /// <summary>A second press at once, or right after closing, changes nothing; while open the player stays and I opens no inventory.</summary>
    [Fact]
    public void SwitchWeaponOpensAndClosesTheMapWithACooldownFreezingThePlayerAndTheInventory()
    {
        using var run = new GameRun();
        // The second SwitchWeapon right after the first is ignored, so the map stays open and
        // holding Left leaves the player at the origin. Half a second later the map is closed, an
        // immediate second press again does nothing, and the later Left hold moves the player to
        // -1.58.
        var output = Play(run, "key SwitchWeapon", "key SwitchWeapon", "hold Left 0.3", "key I", "show", "where",
            "wait 0.5", "key SwitchWeapon", "key SwitchWeapon", "show", "wait 0.5", "hold Left 0.3", "where");
        var screens = GameRun.Screens(output);
        Assert.Contains(Open, screens[0]);
        Assert.DoesNotContain("inventory KoalaMainInventory", screens[0]);
        Assert.DoesNotContain("MinimapKingdomName", screens[1]);
        Assert.Equal(new[] { "(0.00, 0.00)", "(-1.58, 0.00)" }, Positions(output));
    }

    /// <summary>The rooms cover the pads too, yet only the player moves the icon: at the start it is in the village.</summary>
    [Fact]
    public void TheMapShowsTheKingdomTheGenderIconTheRoomTheQuestsAndThePlacesNames()
    {
        using var run = new GameRun();
        // The quest is made active first, so the missions list has an active icon. Moving to the
        // lake teleporter before reopening the map moves the camera from (0, 1.5) to (25, 10).
        var screens = GameRun.Screens(Play(run, "lua SetQuestState(\"SlimCows\", \"active\")", "key SwitchWeapon", "show", "wait 0.5",
            "key SwitchWeapon", "goto TeleportLago", "wait 0.5", "key SwitchWeapon", "click MinimapPlaceLago", "show",
            "hover MinimapPlaceBosque", "show", "hover MinimapPlaceColina", "show", "click MissionsButton", "show"));
        Assert.Contains(Open + "\ntext MinimapCloseButtonText: Cerrar\nsprite MinimapCharacterIcon: minimap-male", screens[0]);
        Assert.Equal("camera MinimapCamera: (0.00, 1.50) ppu 16", Camera(screens[0]));
        Assert.DoesNotContain("MinimapPlaceLagoName", screens[0]);
        Assert.Equal("camera MinimapCamera: (25.00, 10.00) ppu 16", Camera(screens[1]));
        // Clicking a place shows its label and name. Each hover replaces the previous name, which
        // is why the Bosque name is gone from screens[3].
        Assert.Contains("image MinimapPlaceLagoLabel: place-label\ntext MinimapPlaceLagoName: Lago", screens[1]);
        Assert.Contains("text MinimapPlaceBosqueName: Bosque", screens[2]);
        Assert.Contains("text MinimapPlaceColinaName: Colina", screens[3]);
        Assert.DoesNotContain("MinimapPlaceBosqueName", screens[3]);
        Assert.Contains("text MissionTitle: Misiones\nimage MissionBackground: mission-background\ntext MissionName: PiecesPuzzle\n" +
            "image MissionIcon: quest-unassigned\nimage MissionBackground: mission-background\ntext MissionName: SlimCows\nimage MissionIcon: quest-active", screens[4]);
    }

    /// <summary>PageUp zooms in (a higher PPU, a closer view), PageDown out.</summary>
    [Fact]
    public void ArrowsPanAndTheZoomKeysZoomTheMinimapCameraWithinItsLimits()
    {
        using var run = new GameRun();
        // One PageUp raises the pixels per unit from 16 to 24, and five presses stop at 48. Two
        // seconds of Right and Down panning end at (6, -2.5). Five PageDowns bring it back to 16,
        // and a 0.3 s Left hold moves the camera x from 6 to 2.83.
        var screens = GameRun.Screens(Play(run, "key SwitchWeapon", "key PageUp", "show", "key PageUp", "key PageUp", "key PageUp", "key PageUp",
            "hold Right 2", "hold Down 2", "show", "key PageDown", "key PageDown", "key PageDown", "key PageDown", "key PageDown", "hold Left 0.3", "show"));
        Assert.Equal("camera MinimapCamera: (0.00, 1.50) ppu 24", Camera(screens[0]));
        Assert.Equal("camera MinimapCamera: (6.00, -2.50) ppu 48", Camera(screens[1]));
        Assert.Equal("camera MinimapCamera: (2.83, -2.50) ppu 16", Camera(screens[2]));
    }

    /// <summary>The board opens the whole map (the player stays); its close button closes it.</summary>
    [Fact]
    public void TheMapBoardOpensTheMapAndItsCloseButtonClosesIt()
    {
        using var run = new GameRun();
        // Interacting with the board opens the map centred at (25, 10), and the player at (30, 11)
        // cannot move. After the close button, the same Left hold moves the player 1.58 left, to
        // 28.42.
        var output = Play(run, "goto MapBoard", "key Interact", "show", "hold Left 0.3", "where", "click MinimapCloseButton", "show", "hold Left 0.3", "where");
        var screens = GameRun.Screens(output);
        Assert.Contains(Open, screens[0]);
        Assert.Equal("camera MinimapCamera: (25.00, 10.00) ppu 16", Camera(screens[0]));
        Assert.DoesNotContain("MinimapKingdomName", screens[1]);
        Assert.Equal(new[] { "(30.00, 11.00)", "(28.42, 11.00)" }, Positions(output));
    }

    /// <summary>A mission's click hides the places' names and shows its description and its marker; closing hides the marker and the menu.</summary>
    [Fact]
    public void ClickingAMissionShowsItsDescriptionAndMarkerUntilTheMapCloses()
    {
        using var run = new GameRun();
        // The place is clicked first to show that the mission click hides the place names. Closing
        // and reopening the map brings the map back, but not the quest marker or the missions
        // menu.
        var screens = GameRun.Screens(Play(run, "key SwitchWeapon", "click MinimapPlaceLago", "click MissionsButton", "click SlimCows", "show",
            "wait 0.5", "key SwitchWeapon", "wait 0.5", "key SwitchWeapon", "show"));
        Assert.Contains("text MissionDescription: <sprite=\"bullet\" name=\"0\"> SlimCows", screens[0]);
        Assert.Contains("sprite MinimapQuestSlimCowsMarker: quest-marker", screens[0]);
        Assert.DoesNotContain("MinimapPlaceLagoName", screens[0]);
        Assert.Contains(Open, screens[1]);
        Assert.DoesNotContain("MinimapQuestSlimCowsMarker", screens[1]);
        Assert.DoesNotContain("MissionTitle", screens[1]);
    }

    [Fact]
    public void APlayerOfTheFemaleGenderHasTheFemaleIcon()
    {
        using var run = new GameRun();
        run.AddUser("ana@example.com", "secreto1");
        // Only LastGender 1 is written before the login, with no game save anywhere. The new game
        // must use it to pick the female icon.
        File.WriteAllText(Path.Combine(run.DataPath, "PlayerPrefs.json"), new JsonObject { ["LastGender"] = 1 }.ToJsonString());
        var output = run.Play(null, "type emailInputField ana@example.com", "type passwordInputField secreto1", "click loginButton", "wait 8",
            "click newGameButton", "wait 3", "click CloseInstructionsButton", "key SwitchWeapon", "show");
        Assert.Contains("sprite MinimapCharacterIcon: minimap-female", GameRun.Screens(output).Last());
    }
}

/// <summary>The minimap manager's rooms, on objects made in this process (alone, as they share the player's lists).</summary>
[Collection("Player in this process")]
public class MinimapManagerTests
{
    [Fact]
    public void AfterTheManagerIsDisabledAndEnabledAgainTheIconStillFollowsTheRooms()
    {
        var camera = new GameObject("MinimapCamera");
        camera.AddComponent<UnityEngine.Experimental.Rendering.Universal.PixelPerfectCamera>();
        var settings = ScriptableObject.CreateInstance<MinimapSettingsSO>();
        settings.kingdomNames = new string[4];
        // Two rooms are placed at x 0 and x 5. Each room uses its own transform as the location
        // the icon moves to.
        var rooms = new[] { 0, 5 }.Select(x =>
        {
            var stage = new GameObject("Room" + x).AddComponent<MinimapStage>();
            stage.transform.position = new Vector3(x, 0, 0);
            return new MinimapStageLocation { minimapStage = stage, minimapLocation = stage.transform };
        }).ToArray();
        var manager = new GameObject("MinimapManager");
        // The object is made inactive before AddComponent, so the manager is first enabled only at
        // the SetActive(true) call, after every field has been set.
        manager.SetActive(false);
        var component = manager.AddComponent<MinimapManager>();
        var icon = new GameObject("Icon").AddComponent<SpriteRenderer>();
        var fields = new (string, object)[] { ("settings", settings), ("characterGenderSelected", ScriptableObject.CreateInstance<CharacterGenderSelectedSO>()),
            ("cameraController", camera.AddComponent<MinimapCameraController>()), ("minimapLocations", rooms), ("minimapCharacterIcon", icon),
            ("minimapQuestLocationParent", camera.transform) };
        foreach (var (field, value) in fields) SceneFile.Set(component, field, value);
        manager.SetActive(true);
        // After a disable and a second enable, the event of the room at x 5 is raised by hand. The
        // icon must still move to x 5, and it stays there after the final disable.
        manager.SetActive(false);
        manager.SetActive(true);
        rooms[1].minimapStage.CharacterEnteredStage?.Invoke(rooms[1].minimapStage);
        manager.SetActive(false);
        Assert.Equal(5, icon.transform.position.x);
    }
}
