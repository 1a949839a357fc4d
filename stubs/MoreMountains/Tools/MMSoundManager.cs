// Stand-in for MoreMountains.Tools' sound manager: track volumes and mutes, sounds played on pooled AudioSources, fades, the playlist manager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace MoreMountains.Tools
{
    /// <summary>How one sound is played.</summary>
    [Serializable]
    public struct MMSoundManagerPlayOptions
    {
        public MMSoundManager.MMSoundManagerTracks MmSoundManagerTrack;
        public float Volume;
        public float Pitch;
        public bool Loop;
        public bool Persistent;
        public static MMSoundManagerPlayOptions Default => new MMSoundManagerPlayOptions { MmSoundManagerTrack = MMSoundManager.MMSoundManagerTracks.Sfx, Volume = 1f, Pitch = 1f };
    }

    /// <summary>Plays a clip through the sound manager and returns the AudioSource that plays it.</summary>
    public struct MMSoundManagerSoundPlayEvent
    {
        public static AudioSource Trigger(AudioClip audioClip, MMSoundManagerPlayOptions options) => MMSoundManager.Instance.Play(audioClip, options);
    }

    /// <summary>Volumes per track (Master scales the others), mute by track (the console says when a track is muted or unmuted), and the sounds it plays.</summary>
    public class MMSoundManager : MMPersistentSingleton<MMSoundManager>
    {
        public enum MMSoundManagerTracks { Sfx, Music, UI, Master, Other }

        class Playing { public AudioSource Source; public MMSoundManagerPlayOptions Options; public float Elapsed; }

        // Shared by every copy, so a stray second manager (destroyed as a duplicate) still sets the real volumes.
        static readonly Dictionary<MMSoundManagerTracks, float> _volumes = new Dictionary<MMSoundManagerTracks, float>();
        static readonly Dictionary<MMSoundManagerTracks, float> _mutedVolumes = new Dictionary<MMSoundManagerTracks, float>();
        readonly List<Playing> _sounds = new List<Playing>();

        float Volume(MMSoundManagerTracks t) => _volumes.TryGetValue(t, out var v) ? v : 1f;

        public virtual void SetTrackVolume(MMSoundManagerTracks track, float volume)
        {
            _volumes[track] = Mathf.Max(0f, volume);
            if (volume > 0f) _mutedVolumes.Remove(track);
        }

        /// <summary>The track's volume; with mute true, the volume it had before it was muted.</summary>
        public virtual float GetTrackVolume(MMSoundManagerTracks track, bool mute) =>
            mute && _mutedVolumes.TryGetValue(track, out var before) ? before : Volume(track);

        public virtual void MuteTrack(MMSoundManagerTracks track)
        {
            if (_mutedVolumes.ContainsKey(track)) return;
            _mutedVolumes[track] = Volume(track);
            _volumes[track] = 0f;
            // The console line is this stub's own, since MMSoundManager mutes a track through its
            // mixer without writing anything to the console.
            Console.WriteLine($"[sound] {track} muted");
        }

        public virtual void UnmuteTrack(MMSoundManagerTracks track)
        {
            if (!_mutedVolumes.TryGetValue(track, out var before)) return;
            _mutedVolumes.Remove(track);
            _volumes[track] = before;
            Console.WriteLine($"[sound] {track} unmuted");
        }

        public virtual void MuteMaster() => MuteTrack(MMSoundManagerTracks.Master);
        public virtual void UnmuteMaster() => UnmuteTrack(MMSoundManagerTracks.Master);

        internal AudioSource Play(AudioClip clip, MMSoundManagerPlayOptions options)
        {
            if (clip == null) return null;
            var p = _sounds.FirstOrDefault(s => s.Source != null && !s.Source.isPlaying);
            if (p == null)
            {
                var go = new GameObject("MMAudioSourcePool_" + _sounds.Count);
                go.transform.SetParent(transform, false);
                p = new Playing { Source = go.AddComponent<AudioSource>() };
                _sounds.Add(p);
            }
            p.Options = options;
            p.Elapsed = 0f;
            var src = p.Source;
            src.clip = clip;
            // Only the play options' Volume reaches the AudioSource: the track and Master volumes
            // stored above never change what is heard in this stub, unlike MMSoundManager, which
            // routes each track through its AudioMixer group so SetTrackVolume, mutes and Master
            // all act on playing sounds.
            src.volume = options.Volume;
            src.pitch = options.Pitch == 0f ? 1f : options.Pitch;
            src.loop = options.Loop;
            src.Play();
            return src;
        }

        public virtual void FadeSound(AudioSource source, float duration, float initialVolume, float finalVolume, MMTweenType tweenType, bool freeAfterFade = false)
        {
            if (source != null) StartCoroutine(FadeCo(source, duration, initialVolume, finalVolume, tweenType, freeAfterFade));
        }

        IEnumerator FadeCo(AudioSource source, float duration, float from, float to, MMTweenType tween, bool free)
        {
            float elapsed = 0f;
            while (elapsed < duration && source != null)
            {
                source.volume = Mathf.Lerp(from, to, tween != null ? tween.Evaluate(elapsed / duration) : elapsed / duration);
                elapsed += Time.unscaledDeltaTime;
                yield return null;
            }
            if (source == null) yield break;
            source.volume = to;
            if (free) source.Stop();
        }

        /// <summary>A non-looping sound stops when its clip has played through.</summary>
        protected virtual void Update()
        {
            foreach (var p in _sounds)
            {
                if (p.Source == null || !p.Source.isPlaying || p.Source.loop || p.Source.clip == null) continue;
                p.Elapsed += Time.deltaTime * Mathf.Abs(p.Source.pitch);
                if (p.Elapsed >= p.Source.clip.length) p.Source.Stop();
            }
        }

        protected virtual void OnEnable() => SceneManager.sceneLoaded += OnSceneLoaded;
        protected virtual void OnDisable() => SceneManager.sceneLoaded -= OnSceneLoaded;

        /// <summary>Loading a scene stops every sound that was not played as persistent.</summary>
        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (mode != LoadSceneMode.Single) return;
            foreach (var p in _sounds) if (p.Source != null && !p.Options.Persistent) p.Source.Stop();
        }
    }

    [Serializable]
    public class MMSMPlaylistSong
    {
        public string Name;
        public AudioClip Clip;
        public MMSoundManagerPlayOptions Options = MMSoundManagerPlayOptions.Default;
        public int PlayCount;
    }

    /// <summary>A list of songs played on one track.</summary>
    public class MMSMPlaylist : ScriptableObject
    {
        public MMSoundManager.MMSoundManagerTracks Track = MMSoundManager.MMSoundManagerTracks.Music;
        public List<MMSMPlaylistSong> Songs = new List<MMSMPlaylistSong>();
        public int PlayCount;
    }

    /// <summary>Raised when a playlist manager of that channel starts a song.</summary>
    public struct MMPlaylistNewSongStartedEvent
    {
        public int Channel;
        public static void Trigger(int channel) => MMEventManager.TriggerEvent(new MMPlaylistNewSongStartedEvent { Channel = channel });
    }

    /// <summary>Plays a playlist's songs in order through the sound manager, moving on when a song ends.</summary>
    public class MMSMPlaylistManager : MonoBehaviour
    {
        public enum PlaylistManagerStates { Idle, Playing, Paused }

        public MMSMPlaylist Playlist;
        public int Channel;
        public bool PlayOnStart = true;
        public float VolumeMultiplier = 1f;
        public float PitchMultiplier = 1f;
        public bool Persistent;
        public bool FadeIn;
        public float FadeDuration = 1f;
        public MMTweenType FadeTween = new MMTweenType();
        public UnityEvent OnSongStart = new UnityEvent();
        [MMReadOnly] public int CurrentSongIndex = -1;
        [MMReadOnly] public string CurrentSongName;
        [MMReadOnly] public float CurrentClipDuration;
        public PlaylistManagerStates PlaylistManagerState { get; protected set; } = PlaylistManagerStates.Idle;

        protected MMSoundManagerPlayOptions _options;
        protected AudioSource _currentlyPlayingAudioSource;

        protected virtual void Start() { if (PlayOnStart) Play(); }

        public virtual void Play() => PlaySongAt(CurrentSongIndex < 0 ? 0 : CurrentSongIndex);

        public virtual void PlaySongAt(int songIndex)
        {
            if (Playlist == null || Playlist.Songs.Count == 0 || songIndex < 0 || songIndex >= Playlist.Songs.Count) return;
            Stop();
            var song = Playlist.Songs[songIndex];
            _options = song.Options;
            _options.MmSoundManagerTrack = Playlist.Track;
            _options.Volume *= VolumeMultiplier;
            _options.Pitch *= PitchMultiplier;
            _options.Persistent = Persistent;
            _currentlyPlayingAudioSource = MMSoundManagerSoundPlayEvent.Trigger(song.Clip, _options);
            OnSongStart?.Invoke();
            if (FadeIn && _currentlyPlayingAudioSource != null)
                MMSoundManager.Instance.FadeSound(_currentlyPlayingAudioSource, FadeDuration, 0f, _currentlyPlayingAudioSource.volume, FadeTween);
            ChangePlaylistManagerState(PlaylistManagerStates.Playing);
            CurrentSongIndex = songIndex;
            CurrentClipDuration = song.Clip != null ? song.Clip.length : 0f;
            CurrentSongName = song.Name;
            song.PlayCount++;
            Playlist.PlayCount++;
            MMPlaylistNewSongStartedEvent.Trigger(Channel);
        }

        public virtual void PlayNextSong()
        {
            if (Playlist == null || Playlist.Songs.Count == 0) return;
            int next = (CurrentSongIndex + 1) % Playlist.Songs.Count;
            CurrentSongIndex = -1; // so a one-song playlist replays its song
            PlaySongAt(next);
        }

        public virtual void Stop()
        {
            if (_currentlyPlayingAudioSource != null) _currentlyPlayingAudioSource.Stop();
            _currentlyPlayingAudioSource = null;
            ChangePlaylistManagerState(PlaylistManagerStates.Idle);
        }

        protected virtual void ChangePlaylistManagerState(PlaylistManagerStates state) => PlaylistManagerState = state;

        protected virtual void Update()
        {
            if (PlaylistManagerState == PlaylistManagerStates.Playing && (_currentlyPlayingAudioSource == null || !_currentlyPlayingAudioSource.isPlaying))
                PlayNextSong();
        }
    }
}
