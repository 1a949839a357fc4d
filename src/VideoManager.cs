/*
 * Plays per-gender video lists from StreamingAssets/Videos by URL over a canvas. The master sound
 * is muted while a video plays. On finish or stop, the canvas fades out and the sound is unmuted.
 * Watched flags are kept in IntroVideosDataSO. The flow is PlayVideoByIndex, then prepare, then
 * OnVideoPrepared, which plays and sets isReproduced. OnVideoEnd or StopVideo then invoke the
 * completion event for the current index, but only when isReproduced is set. When persistent is
 * set, "Save" and "Load" game events write or read the watched flags through MMSaveLoadManager.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using Path = System.IO.Path;

public class VideoManager : MonoBehaviour, MMEventListener<MMGameEvent>
{
    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] private CharacterGenderSelectedSO characterGenderSelected;
    [SerializeField] private MMSoundManager soundManager;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private CanvasGroup loading;
    [SerializeField] private IntroVideosDataSO introVideosData;
    
    [SerializeField] private bool persistent;
    
    [Header("Videos")]
    [SerializeField] private List<VideoConfiguration> videoConfi;

    /// <summary>
    /// Indexed by video index, so there should be one event per video index that is played.
    /// </summary>
    [Space] public List<UnityEvent> OnVideoComplete;

    protected SaveFileAndFolderGetter _saveFileAndFolderGetter;

    private int currentVideoIndex = 0;

    private VideoConfiguration currentVideoConfi;
    
    /// <summary>
    /// Set only once a prepared video starts playing. Completion events fire only when it is set.
    /// </summary>
    private bool isReproduced = false;
    
    public static string _resourceItemPath = "Items/";
    public static string _saveFolderName = "InventoryEngine/";
    public static string _saveFileExtension = ".inventory";
    
    private VideoStorageSerializable _videoStorageSerializable;
    
    private void Awake()
    {
        _videoStorageSerializable = new VideoStorageSerializable();
        
        _saveFileAndFolderGetter = new SaveFileAndFolderGetter(gameObject.name);
    }

    private void OnEnable()
    {
        isReproduced = false;
        
        loading.alpha = 1;

        // Removing before adding keeps one subscription across repeated enables.
        videoPlayer.loopPointReached -= OnVideoEnd;
        videoPlayer.loopPointReached += OnVideoEnd;
        
        videoPlayer.errorReceived -= OnVideoError;
        videoPlayer.errorReceived += OnVideoError;
        
        this.MMEventStartListening();
    }

    public void PlayVideoByIndex(int index)
    {
        // The index is stored before the range check, so a rejected index still changes where
        // PlayNextVideo and PlayPreviousVideo continue from.
        currentVideoIndex = index;

        if (index < 0 || index >= videoConfi[0].videoURLs.Count) return;

        // Index 0 is the intro, watched flag from the selected gender's configuration. If it has been seen,
        // the video is skipped and the close path runs.
        if (index == 0 && introVideosData.GetVideoWatched(videoConfi.FirstOrDefault(video => video.genderVideo == (GenderVideo) characterGenderSelected.genderSelection)?.videoReferenceSO))
        {
            isReproduced = false;
            loading.alpha = 0;
            StopVideo();
            return;
        }
        
        // The selection int is cast to GenderVideo. For example, selection 1 picks the
        // configuration whose genderVideo is (GenderVideo)1.
        GenderVideo selectedGender = (GenderVideo) characterGenderSelected.genderSelection;

        VideoConfiguration selectedVideoConfiguration = videoConfi.FirstOrDefault(video => video.genderVideo == selectedGender);

        if (selectedVideoConfiguration == null) return;

        currentVideoConfi = selectedVideoConfiguration;
        
        // The first configuration's count already limited the index. This check also limits it to
        // the selected gender's list.
        if (index >= selectedVideoConfiguration.videoURLs.Count) return;
        
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;

        string videoFileName = selectedVideoConfiguration.videoURLs[index];
        string videoPath = Path.Combine(Application.streamingAssetsPath, "Videos", videoFileName);
        
        videoPlayer.source = VideoSource.Url;
        videoPlayer.url = videoPath;
        
        // Subscribed on each call and removed in OnVideoPrepared once preparation completes.
        videoPlayer.prepareCompleted += OnVideoPrepared;        
        videoPlayer.Prepare();
    }

    private void OnVideoPrepared(VideoPlayer source)
    {
        loading.alpha = 0;
        
        // The handler removes itself, so each Prepare triggers one Play.
        source.prepareCompleted -= OnVideoPrepared;
        
        videoPlayer.Play();
        soundManager.MuteMaster();

        isReproduced = true;
    }
    
    private void OnVideoError(VideoPlayer source, string message)
    {
        Debug.LogError("Error al cargar el video: " + message);
    }

    public void PlayNextVideo()
    {
        // The wrap uses the number of videos that PlayVideoByIndex accepts. For example, with 3
        // videos, index 2 wraps to 0.
        currentVideoIndex = (currentVideoIndex + 1) % videoConfi[0].videoURLs.Count;
        
        PlayVideoByIndex(currentVideoIndex);
    }
    
    public void PlayPreviousVideo()
    {
        currentVideoIndex--;

        if (currentVideoIndex < 0)
        {
            currentVideoIndex = videoConfi[0].videoURLs.Count - 1;
        }

        PlayVideoByIndex(currentVideoIndex);
    }
    
    public void StopVideo()
    {
        videoPlayer.Stop();
        
        // If the stop happens before any video played, no completion event fires. The canvas still
        // fades over one second, ignoring time scale.
        if (OnVideoComplete.Count > 0 && isReproduced)
        {
            OnVideoComplete[currentVideoIndex]?.Invoke();
        }
        
        LeanTween.alphaCanvas(canvasGroup, 0, 1).setOnComplete( () =>
        {
            soundManager.UnmuteMaster();
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        }).setIgnoreTimeScale(true);
        
        // Marks the first configuration's video as watched, while OnVideoEnd marks the current
        // configuration's.
        introVideosData.SetVideoWatched(videoConfi[0].videoReferenceSO, true);
    }

    public void PauseVideo()
    {
        videoPlayer.Pause();
    }

    public void ResumeVideo()
    {
        videoPlayer.Play();
    }
    
    public void SaveVideoWatched()
    {
        _videoStorageSerializable.RestartData();
        foreach (var item in introVideosData.videoReferences)
        {
            VideoWatchedDataSave data = new VideoWatchedDataSave();
            
            data.videoName = item.videoReference.videoName;
            data.videoWatched = item.videoWatched;

            // The storage is emptied first, so each save holds one entry a video.
            _videoStorageSerializable.AddSingleData(data);
        }
        
        // The file and folder names come from a SaveFileAndFolderGetter built with this object's
        // name, so each manager object has its own save file.
        string saveFileName = _saveFileAndFolderGetter.DetermineSaveName(_saveFileExtension);
        string folderName = _saveFileAndFolderGetter.DetermineUserNameFolder(_saveFolderName);
        
        MMSaveLoadManager.Save(_videoStorageSerializable, saveFileName, folderName);
    }

    public void LoadVideoWatched()
    {
        string saveFileName = _saveFileAndFolderGetter.DetermineSaveName(_saveFileExtension);
        string folderName = _saveFileAndFolderGetter.DetermineUserNameFolder(_saveFolderName);
        
        // The stored list replaces the in-memory storage only when the file and its list both
        // exist. Otherwise the previous storage stays.
        VideoStorageSerializable serializedData = (VideoStorageSerializable)MMSaveLoadManager.Load(typeof(VideoStorageSerializable), saveFileName, folderName);
 
        if (serializedData != null)
        {
            if (serializedData.VideoData != null)
            {
                _videoStorageSerializable = new VideoStorageSerializable();
                _videoStorageSerializable.AddToData(serializedData.VideoData);
            }
        }
        
        ExtractSerializedData(serializedData);
    }
    
    /// <summary>
    /// Applies each stored name and flag to introVideosData. A missing file leaves the flags
    /// unchanged.
    /// </summary>
    protected virtual void ExtractSerializedData(VideoStorageSerializable serializedData)
    {
        if (serializedData == null) { return; }

        List<VideoWatchedDataSave> listData = new List<VideoWatchedDataSave>();

        listData = _videoStorageSerializable.VideoData;
        
        if (listData.Count > 0)
        {
            foreach (var data in listData)
            {
                introVideosData.SetVideoWatched(data.videoName, data.videoWatched);
            }
        }
    }

    /// <summary>
    /// Fires when the video reaches its end, and runs the same completion, fade and unmute steps as
    /// StopVideo.
    /// </summary>
    private void OnVideoEnd(VideoPlayer vp)
    {
        if (OnVideoComplete.Count > 0 && isReproduced)
        {
            OnVideoComplete[currentVideoIndex]?.Invoke();
        }

        LeanTween.alphaCanvas(canvasGroup, 0, 1).setOnComplete( () =>
        {
            soundManager.UnmuteMaster();
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        }).setIgnoreTimeScale(true);
        
        introVideosData.SetVideoWatched(currentVideoConfi.videoReferenceSO, true);
    }

    public void OnMMEvent(MMGameEvent eventType)
    {
        // The event names must match exactly. With persistent off, both events are ignored.
        if (eventType.EventName == "Save" && persistent)
        {
            SaveVideoWatched();
        }

        if (eventType.EventName == "Load" && persistent)
        {
            LoadVideoWatched();
        }
    }

    private void OnDisable()
    {
        videoPlayer.loopPointReached -= OnVideoEnd;
        
        videoPlayer.errorReceived -= OnVideoError;
        
        this.MMEventStopListening();
    }
}

/// <summary>
/// One gender's video file names, resolved under StreamingAssets/Videos, and the reference whose
/// watched flag they share.
/// </summary>
[System.Serializable]
public class VideoConfiguration
{
    public GenderVideo genderVideo;
    public List<string> videoURLs; 
    public VideoReferenceSO videoReferenceSO; 

}
