/*
 * Asset that names one video; IntroVideosDataSO finds entries by this asset or by its name.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "VideoReference",
    menuName = "ScriptableObjects/Video/Video")]
public class VideoReferenceSO : ScriptableObject
{
    public string videoName;
}
