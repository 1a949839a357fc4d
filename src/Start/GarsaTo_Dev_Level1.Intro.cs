using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Level 1's start: the intro videos (one after the other, for the chosen gender), the intro timelines and the scene
/// loaded additively. The game's intro is this level's: a new game opens it and resets the watched intros.
/// </summary>
public partial class GarsaTo_Dev_Level1
{
    /// <summary>Plays the intro; what follows the intro joins to the end of its last video (OnVideoComplete[1]).</summary>
    VideoManager videoManager;

    void BuildIntro()
    {
        var intro = Asset<IntroVideosDataSO>();
        VideoReferenceSO Reference(string video) => intro.videoReferences.Find(v => v.videoReference.videoName == video).videoReference;

        // ---------- intro videos: muted master while one plays, the loading panel until it is ready ----------
        var loading = Group("IntroLoading", canvas);
        UIText("IntroLoadingText", loading.transform, "Cargando...");
        var screen = Group("IntroVideo", canvas);
        screen.alpha = 0;
        Add<Image>("IntroVideoScreen", screen.transform).sprite = new Sprite { name = "video" };
        videoManager = Add<VideoManager>("VideoManager");
        Set(videoManager, "videoPlayer", screen.gameObject.AddComponent<VideoPlayer>());
        Set(videoManager, "characterGenderSelected", Asset<CharacterGenderSelectedSO>());
        Set(videoManager, "soundManager", Add<MMSoundManager>("MMSoundManager"));
        Set(videoManager, "canvasGroup", screen);
        Set(videoManager, "loading", loading);
        Set(videoManager, "introVideosData", intro);
        Set(videoManager, "persistent", true);
        Set(videoManager, "videoConfi", new List<VideoConfiguration>
        {
            new VideoConfiguration { genderVideo = GenderVideo.Male, videoURLs = new List<string> { "intro_male_1.mp4", "intro_male_2.mp4" }, videoReferenceSO = Reference("IntroMale") },
            new VideoConfiguration { genderVideo = GenderVideo.Female, videoURLs = new List<string> { "intro_female_1.mp4", "intro_female_2.mp4" }, videoReferenceSO = Reference("IntroFemale") },
        });
        videoManager.OnVideoComplete = new List<UnityEvent> { new UnityEvent(), new UnityEvent() };
        videoManager.OnVideoComplete[0].AddListener(videoManager.PlayNextVideo);

        // ---------- intro timelines, one for each gender ----------
        var timelines = Add<TimelineManager>("TimelineManager");
        Set(timelines, "mGenderSelectedSO", Asset<CharacterGenderSelectedSO>());
        Set(timelines, "timelineControllers", new[] { Timeline("IntroTimelineMale", 0, Reference("IntroTimelineMale")), Timeline("IntroTimelineFemale", 1, Reference("IntroTimelineFemale")) });

        var additive = Add<AdditiveSceneManager>("AdditiveSceneManager");
        additive.LevelName = "GarsaTo_Dev_Level1_Additive";
        additive.timeToFade = 0.5f;

        // The level's start, once its saves are read: last, so that the video manager has read the watched videos.
        var start = Add<LevelStartEvents>("LevelStartEvents");
        start.OnLevelStart.AddListener(() => videoManager.PlayVideoByIndex(0));
        start.OnLevelStart.AddListener(timelines.PlayTimelineAccordingGenre);
    }

    static TimelineController Timeline(string name, int gender, VideoReferenceSO reference)
    {
        var timeline = Add<TimelineController>(name);
        Set(timeline, "introVideosData", Asset<IntroVideosDataSO>());
        Set(timeline, "videoReferenceSO", reference);
        Set(timeline, "director", timeline.gameObject.AddComponent<PlayableDirector>());
        Set(timeline, "gender", gender);
        return timeline;
    }

    /// <summary>
    /// The UnityEvents that the level scene runs when the level starts: on the first "Load" that the LevelManager raises
    /// after LevelStart, so that what was saved (the watched videos) is read first.
    /// </summary>
    public class LevelStartEvents : MonoBehaviour, MMEventListener<MMGameEvent>
    {
        public UnityEvent OnLevelStart = new UnityEvent();
        bool _started;

        void OnEnable() => this.MMEventStartListening<MMGameEvent>();
        void OnDisable() => this.MMEventStopListening<MMGameEvent>();

        public void OnMMEvent(MMGameEvent e)
        {
            if (e.EventName != "Load" || _started) return;
            _started = true;
            OnLevelStart.Invoke();
        }
    }
}
