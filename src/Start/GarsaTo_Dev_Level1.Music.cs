using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Level 1's music: its playlist on the sound manager's music track, whose one song loops, played when the level starts.
/// </summary>
public partial class GarsaTo_Dev_Level1
{
    void BuildMusic()
    {
        var playlist = ScriptableObject.CreateInstance<MMSMPlaylist>();
        var options = MMSoundManagerPlayOptions.Default;
        options.Loop = true;
        playlist.Songs.Add(new MMSMPlaylistSong { Name = "Level 1", Clip = new AudioClip { name = "level1-music" }, Options = options });
        Add<MMSMPlaylistManagerExtended>("MusicPlaylist").Playlist = playlist;
    }
}
