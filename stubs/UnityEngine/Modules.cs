// Stand-in for the smaller Unity modules that src/ names: Video, Playables, Tilemaps, URP 2D lights and pixel-perfect camera, PostProcessing, Mathematics, Serialization, PlayerLoop, Assertions, UIElements, ParticleSystem and Gizmos.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct BoundsInt
    {
        public Vector3Int position, size;
        public BoundsInt(Vector3Int position, Vector3Int size) { this.position = position; this.size = size; }
        public int xMin => position.x; public int yMin => position.y; public int zMin => position.z;
        public int xMax => position.x + size.x; public int yMax => position.y + size.y; public int zMax => position.z + size.z;
    }

    /// <summary>No particles are drawn; the main module's values are kept.</summary>
    public sealed class ParticleSystem : Component
    {
        float _startRotationZMultiplier = 1f;
        public MainModule main => new MainModule(this);
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float startRotationZMultiplier { get => _ps._startRotationZMultiplier; set => _ps._startRotationZMultiplier = value; }
        }
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public class VideoClip : Object
    {
        public double length { get; set; } = VideoPlayer.DefaultLength;
    }

    /// <summary>Plays no picture: Prepare completes in the next frame, and a play reaches its end (loopPointReached) after
    /// the clip's length of unscaled time (a url video lasts <see cref="DefaultLength"/> seconds); the console says when a video plays and ends.</summary>
    public class VideoPlayer : MonoBehaviour
    {
        public const double DefaultLength = 1.0;
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event EventHandler prepareCompleted, started, loopPointReached;
        public event ErrorEventHandler errorReceived;

        bool _preparing, _playing, _paused;
        public VideoSource source { get; set; }
        public string url { get; set; } = "";
        public VideoClip clip { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying => _playing && !_paused;
        public bool isPaused => _paused;
        public double time { get; set; }
        public double length => source == VideoSource.VideoClip ? clip?.length ?? 0 : string.IsNullOrEmpty(url) ? 0 : DefaultLength;

        bool HasMedia => source == VideoSource.VideoClip ? clip != null : !string.IsNullOrEmpty(url);

        public void Prepare()
        {
            if (isPrepared) { prepareCompleted?.Invoke(this); return; }
            _preparing = true;
        }
        public void Play()
        {
            if (_playing) { _paused = false; return; }
            _playing = true; _paused = false;
            if (!isPrepared) _preparing = true; else Started();
        }
        void Started() { Console.WriteLine($"[video] {name} plays {(source == VideoSource.Url ? url : clip?.name)}"); started?.Invoke(this); }
        public void Pause() { if (_playing) _paused = true; }
        public void Stop() { _playing = _paused = _preparing = false; isPrepared = false; time = 0; }

        void Update()
        {
            if (_preparing)
            {
                _preparing = false;
                if (!HasMedia) { _playing = false; errorReceived?.Invoke(this, source == VideoSource.Url ? "No url set" : "No clip set"); return; }
                bool playRequested = _playing;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                if (playRequested) Started();
                return;
            }
            if (!isPlaying) return;
            time += Time.unscaledDeltaTime;
            if (time + 1e-6 < length) return;
            if (isLooping) time = 0; else { _playing = false; time = 0; }
            Console.WriteLine($"[video] {name} ends");
            loopPointReached?.Invoke(this);
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    /// <summary>A timeline asset: only its length matters here.</summary>
    public class PlayableAsset : ScriptableObject
    {
        public double length = 1.0;
        public virtual double duration => length;
    }

    /// <summary>Plays no tracks: Play raises played, and the timeline stops (raising stopped) when its duration of game time has passed; the console says when it plays and stops.</summary>
    public class PlayableDirector : MonoBehaviour
    {
        public event Action<PlayableDirector> played, paused, stopped;
        public PlayableAsset playableAsset { get; set; }
        /// <summary>False by default here: a scene that wants the timeline to start by itself sets it.</summary>
        public bool playOnAwake { get; set; }
        public PlayState state { get; private set; }
        public double time { get; set; }
        public double duration => playableAsset != null ? playableAsset.duration : 1.0;
        bool _active;

        void OnEnable() { if (playOnAwake && !_active) Play(); }
        public void Play() { _active = true; state = PlayState.Playing; Console.WriteLine($"[timeline] {name} plays"); played?.Invoke(this); }
        public void Pause() { if (!_active) return; state = PlayState.Paused; paused?.Invoke(this); }
        public void Resume() { if (_active) state = PlayState.Playing; }
        public void Stop()
        {
            if (!_active) return;
            Console.WriteLine($"[timeline] {name} stops at {time:0.00} s");
            _active = false; state = PlayState.Paused; time = 0;
            stopped?.Invoke(this);
        }
        void Update()
        {
            if (!_active || state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time + 1e-6 >= duration) Stop();
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    /// <summary>Cells holding tiles; `show` prints how many cells hold each tile.</summary>
    public class Tilemap : Behaviour, IShown
    {
        readonly Dictionary<Vector3Int, (TileBase tile, Color color)> _cells = new Dictionary<Vector3Int, (TileBase, Color)>();
        public BoundsInt cellBounds
        {
            get
            {
                if (_cells.Count == 0) return new BoundsInt(Vector3Int.zero, Vector3Int.zero);
                int x0 = _cells.Keys.Min(p => p.x), y0 = _cells.Keys.Min(p => p.y), z0 = _cells.Keys.Min(p => p.z);
                int x1 = _cells.Keys.Max(p => p.x), y1 = _cells.Keys.Max(p => p.y), z1 = _cells.Keys.Max(p => p.z);
                return new BoundsInt(new Vector3Int(x0, y0, z0), new Vector3Int(x1 - x0 + 1, y1 - y0 + 1, z1 - z0 + 1));
            }
        }
        public TileBase GetTile(Vector3Int p) => _cells.TryGetValue(p, out var c) ? c.tile : null;
        public void SetTile(Vector3Int p, TileBase tile)
        {
            if (tile == null) _cells.Remove(p);
            else _cells[p] = (tile, _cells.TryGetValue(p, out var c) ? c.color : Color.white);
        }
        public void SetColor(Vector3Int p, Color color) { if (_cells.TryGetValue(p, out var c)) _cells[p] = (c.tile, color); }
        string IShown.Show() => _cells.Count == 0 ? null
            : $"tilemap {name}: " + string.Join(" | ", _cells.Values.GroupBy(c => c.tile.name).OrderBy(g => g.Key).Select(g => $"{g.Key} x{g.Count()}"));
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : MonoBehaviour, IShown
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float pointLightInnerRadius { get; set; }
        /// <summary>A light shows its intensity, inner radius and the way it points (its world rotation).</summary>
        string IShown.Show() => $"light {name}: {intensity:0.00} inner {pointLightInnerRadius:0.00} angle {transform.eulerAngles.z:0}";
    }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
    public class PixelPerfectCamera : MonoBehaviour, IShown
    {
        public int assetsPPU { get; set; } = 100;
        /// <summary>A camera shows where it looks and its zoom (the PPU: the higher, the closer).</summary>
        string IShown.Show() => $"camera {name}: {(Vector2)transform.position} ppu {assetsPPU}";
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public float weight { get; set; } = 1f;
    }
}

namespace Unity.Mathematics
{
#pragma warning disable CS8981 // Unity.Mathematics names its class in lower case
    public static class math
    {
        public static float rcp(float x) => 1f / x;
    }
#pragma warning restore CS8981
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}

namespace UnityEngine.PlayerLoop
{
    /// <summary>A player-loop phase marker; src only imports the namespace.</summary>
    public struct PostLateUpdate { }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed: " + message); }
        public static void IsNotNull(object value, string message = null) { if (value == null || value is Object o && o == null) Debug.LogError("Assertion failed: " + message); }
    }
}

namespace UnityEngine.UIElements
{
    /// <summary>Base of UI Toolkit elements; src only imports the namespace.</summary>
    public class VisualElement { }
}
