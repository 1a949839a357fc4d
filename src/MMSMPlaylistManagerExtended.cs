using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Variant of the playlist manager that re-enables itself whenever a song is requested.
/// </summary>
public class MMSMPlaylistManagerExtended : MMSMPlaylistManager 
{
    public override void PlaySongAt(int songIndex)
    {
        // Enabled before the early returns, so even a repeated or empty request re-enables the
        // manager.
        enabled = true;
		//in case the song index is already the one playing on this manager's playlist, we stop there
		if (CurrentSongIndex == songIndex)
		{
			return;
		}
		
		//if no songs we stop here
		if (Playlist.Songs.Count == 0)
		{
			return;
		}
		
		// we stop everything
		Stop ();
		
		// we set the options properly
		_options = Playlist.Songs[songIndex].Options;
		// Options are copied from the song and then scaled, so the multipliers apply once per
		// play.
		_options.MmSoundManagerTrack = Playlist.Track;
		_options.Volume *= VolumeMultiplier;
		_options.Pitch *= PitchMultiplier;
		_options.Persistent = Persistent;
		
		// we play the track
		_currentlyPlayingAudioSource = MMSoundManagerSoundPlayEvent.Trigger(Playlist.Songs[songIndex].Clip, _options);
        OnSongStart?.Invoke();
		
		if (FadeIn)
		{
			MMSoundManager.Instance.FadeSound(_currentlyPlayingAudioSource, FadeDuration, 
                0.0f, _currentlyPlayingAudioSource.volume, FadeTween, false);
		}
		
		// we change our state
		ChangePlaylistManagerState(PlaylistManagerStates.Playing);
		
		// we set our props
		CurrentSongIndex = songIndex;
        // Read after the play event, so the returned audio source must exist by now.
        CurrentClipDuration = _currentlyPlayingAudioSource.clip.length;

		CurrentSongName = Playlist.Songs[songIndex].Name;
		// Counters go up only after a real start, not when the same index is asked for again.
		Playlist.Songs[songIndex].PlayCount++;
		Playlist.PlayCount++;
		
		MMPlaylistNewSongStartedEvent.Trigger(Channel);
    }
}
