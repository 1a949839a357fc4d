using UnityEngine;

// The start: the asset data that the scenes share, then the build order handed to the player, which opens the
// scene named on the command line (the first one when none is named).
Main.SetAssets();
Player.AddScenes(typeof(Login), typeof(Register), typeof(GarsaTo_Dev_MainMenu), typeof(MMAdditiveLoadingScreen),
    typeof(GarsaTo_Dev_Level1), typeof(GarsaTo_Dev_Level2), typeof(GarsaTo_Dev_Level3), typeof(GarsaTo_Dev_Level5),
    typeof(GarsaTo_Dev_Level1_Additive));
Player.Run(args);

/// <summary>The shared assets whose data or identity the scenes need.</summary>
public static class Main
{
    public static GenderNameSO Male { get; private set; }
    public static GenderNameSO Female { get; private set; }

    public static void SetAssets()
    {
        // The game server's address is a host name; UNITY_HOST_MAP points it at this machine.
        var enviroment = Player.Asset<EnviromentSO>();
        SceneFile.Set(enviroment, "serverUrl", "http://game-server.local");
        SceneFile.Set(enviroment, "firebaseApiKey", "local-api-key");

        Male = ScriptableObject.CreateInstance<GenderNameSO>();
        Male.name = "Male";
        Female = ScriptableObject.CreateInstance<GenderNameSO>();
        Female.name = "Female";
        SceneFile.Set(Player.Asset<SelectGenderUISettingsSO>(), "genders", new System.Collections.Generic.List<GenderUIData>
        {
            new GenderUIData { genderName = Male, genderIndex = 0 },
            new GenderUIData { genderName = Female, genderIndex = 1 },
        });
        var gender = Player.Asset<CharacterGenderSelectedSO>();
        gender.savePlayerPrefReference = "GenderSelected";
        gender.playerActorName = "Player";

        // The intro's videos and timelines, one of each for each gender; the asset keeps whether each was watched.
        var intro = Player.Asset<IntroVideosDataSO>();
        intro.videoReferences = new System.Collections.Generic.List<IntroVideoStoraged>();
        foreach (var video in new[] { "IntroMale", "IntroFemale", "IntroTimelineMale", "IntroTimelineFemale" })
        {
            var reference = ScriptableObject.CreateInstance<VideoReferenceSO>();
            reference.name = reference.videoName = video;
            intro.videoReferences.Add(new IntroVideoStoraged { videoReference = reference });
        }
    }
}
