/*
 * Data asset for one audio slider: its value range and the track it controls, paired with the
 * label shown for that track.
 */
using UnityEngine;
using MoreMountains.Tools;
using System;

[CreateAssetMenu(fileName = "AudioSettings", menuName = "ScriptableObjects/UI/SliderSettings")]
public class AudioSliderSettingsSO : ScriptableObject
{
    public float minValue;
    public float maxValue;

    public SoundTracksToString track;
}

[Serializable]
public class SoundTracksToString 
{
    public string trackName;
    public MMSoundManager.MMSoundManagerTracks track;
}
