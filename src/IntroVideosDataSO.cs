/*
 * Asset that records which intro videos have been watched. It holds a list of video references,
 * each with a watched flag, that can be found by reference or by video name. A reset clears every
 * flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(
    fileName = "VideoStorage",
    menuName = "ScriptableObjects/Video/Settings")]
public class IntroVideosDataSO : ScriptableObject
{
    public List<IntroVideoStoraged> videoReferences;

    public void SetVideoWatched(VideoReferenceSO videoReferenceSO, bool isWatched)
    {
        // Array.Find returns the first match or null, so an unknown reference changes nothing.
        var video = Array.Find(videoReferences.ToArray(), obj => obj.videoReference == videoReferenceSO); 
        
        if (video != null)
        {
            video.videoWatched = isWatched;
        }
    }
    public void SetVideoWatched(string videoName, bool isWatched)
    {
        // Matches by videoName, so when several entries share a name, only the first is set.
        var video = Array.Find(videoReferences.ToArray(), obj => obj.videoReference.videoName == videoName);

        if (video != null)
        {
            video.videoWatched = isWatched;
        }
    }

    public bool GetVideoWatched(VideoReferenceSO videoReferenceSO)
    {

        // Returns false for a null reference or for one that is not in the list.
        bool videoWatched = false;

        if (videoReferenceSO != null)
        {
            var video = Array.Find(videoReferences.ToArray(), obj => obj.videoReference == videoReferenceSO);

            if (video != null)
            {
                videoWatched = video.videoWatched;
            }
        }

        return videoWatched;
    }

    public void RestartVideoData()
    {
        foreach(var video in videoReferences)
        {
            video.videoWatched = false;
        }
    }
}


[System.Serializable]
public class IntroVideoStoraged
{
    public VideoReferenceSO videoReference;
    public bool videoWatched;
}
