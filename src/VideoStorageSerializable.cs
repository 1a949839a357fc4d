/*
 * Serializable list of watched-video save entries, with methods to clear the list and to append
 * one entry or a batch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VideoStorageSerializable
{
    /// <summary>
    /// SerializeField lets Unity serialize this private list; VideoData returns the list itself, so
    /// callers can change it directly.
    /// </summary>
    [SerializeField] private List<VideoWatchedDataSave> videoData = new List<VideoWatchedDataSave>();

    public List<VideoWatchedDataSave> VideoData => videoData;
    public void RestartData() => videoData.Clear();
    public void AddToData(List<VideoWatchedDataSave> data) => videoData.AddRange(data);
    public void AddSingleData(VideoWatchedDataSave data) => videoData.Add(data);
}
