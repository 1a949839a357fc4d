// Stand-in for UnityEngine's runtime services: Time, Input, Debug, Application, PlayerPrefs and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        static double _time, _unscaled;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Every frame lasts exactly Player.FrameTime scaled by timeScale in this stub, unlike
        /// Unity, where deltaTime measures the real time the frame took.
        /// </summary>
        public static float deltaTime => Player.FrameTime * timeScale;
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledDeltaTime => Player.FrameTime;
        public static float fixedDeltaTime { get; set; } = Player.FrameTime;
        public static float fixedUnscaledDeltaTime => Player.FrameTime;
        public static float time => (float)_time;
        public static double timeAsDouble => _time;
        public static float unscaledTime => (float)_unscaled;
        public static double unscaledTimeAsDouble => _unscaled;
        public static float fixedTime => (float)_time;
        /// <summary>
        /// Not reset when a scene loads, unlike Unity; here it always equals time.
        /// </summary>
        public static float timeSinceLevelLoad => (float)_time;
        /// <summary>
        /// Sums simulated frame times in this stub rather than reading the wall clock as Unity
        /// does.
        /// </summary>
        public static float realtimeSinceStartup => (float)_unscaled;
        public static double realtimeSinceStartupAsDouble => _unscaled;
        internal static void Advance()
        {
            frameCount++;
            _unscaled += Player.FrameTime;
            _time += Player.FrameTime * timeScale;
        }
    }

    public static class Input
    {
        static readonly Dictionary<string, int> _held = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> _down = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> _up = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> _pressedNext = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Holds a key, button or direction for the given number of frames, starting next frame.</summary>
        internal static void Hold(string name, int frames) { _held[name] = frames + 1; _pressedNext.Add(name); }

        internal static void BeginFrame()
        {
            _down.Clear(); _up.Clear();
            foreach (var k in _held.Keys.ToList())
            {
                if (_pressedNext.Remove(k)) { _down.Add(k); continue; }
                if (--_held[k] <= 0) { _held.Remove(k); _up.Add(k); }
            }
        }

        /// <summary>True while the named key, button or direction is held.</summary>
        public static bool Held(string name) => _held.ContainsKey(name);
        public static bool Pressed(string name) => _down.Contains(name);
        public static bool Released(string name) => _up.Contains(name);

        public static bool GetKeyDown(KeyCode k) => Pressed(k.ToString());
        public static bool GetKey(KeyCode k) => Held(k.ToString());
        public static bool GetKeyUp(KeyCode k) => Released(k.ToString());
        public static bool GetKeyDown(string k) => Pressed(k);
        public static bool GetKey(string k) => Held(k);
        public static bool GetKeyUp(string k) => Released(k);
        public static bool GetButtonDown(string b) => Pressed(b);
        public static bool GetButton(string b) => Held(b);
        public static bool GetButtonUp(string b) => Released(b);
        public static bool GetMouseButtonDown(int b) => Pressed("Mouse" + b);
        public static bool GetMouseButton(int b) => Held("Mouse" + b);
        public static bool GetMouseButtonUp(int b) => Released("Mouse" + b);
        public static bool anyKeyDown => _down.Count > 0;
        public static bool anyKey => _held.Count > 0;
        /// <summary>
        /// Mouse position is fixed at zero and touchCount at zero in this stub; Unity reports real
        /// pointer and touch state.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        /// <summary>
        /// Returns the raw -1, 0 or 1 with none of Unity's smoothing; only Horizontal and Vertical
        /// are read, and any other axis gives 0 here, where Unity throws for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxis(string axis) => GetAxisRaw(axis);
        public static float GetAxisRaw(string axis) =>
            axis == "Horizontal" ? (Held("Right") ? 1 : 0) - (Held("Left") ? 1 : 0)
            : axis == "Vertical" ? (Held("Up") ? 1 : 0) - (Held("Down") ? 1 : 0) : 0;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Clear, Return, Pause, Escape, Space, Delete, KeypadEnter,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2, JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton7
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        static void Write(string kind, object message) { Console.WriteLine($"[{kind}] {message}"); }
        public static void Log(object message) => Write("log", message);
        public static void Log(object message, Object context) => Write("log", message);
        public static void LogFormat(string format, params object[] args) => Write("log", string.Format(format, args));
        public static void LogWarning(object message) => Write("warning", message);
        public static void LogWarning(object message, Object context) => Write("warning", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("warning", string.Format(format, args));
        public static void LogError(object message) => Write("error", message);
        public static void LogError(object message, Object context) => Write("error", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("error", string.Format(format, args));
        public static void LogException(Exception e) => Write("error", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void Assert(bool condition, object message = null) { if (!condition) LogError("Assertion failed " + message); }
        /// <summary>
        /// Both draw calls do nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer, WebGLPlayer, WindowsEditor, LinuxEditor }
    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var p = Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_DATA_PATH") is { Length: > 0 } v ? v : ".userdata");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>
        /// Points inside persistentDataPath here, unlike Unity, where dataPath is the game's own
        /// data folder.
        /// </summary>
        public static string dataPath => Path.Combine(persistentDataPath, "Data");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static string version => "1.0";
        public static string productName => "Game";
        public static int targetFrameRate { get; set; } = 60;
        public static bool runInBackground { get; set; }
        public static void Quit() => Player.quitRequested = true;
        /// <summary>
        /// The exit code is ignored in this stub.
        /// </summary>
        public static void Quit(int code) => Quit();
        /// <summary>
        /// Only prints the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> _prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (_prefs != null) return _prefs;
                _prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : null;
                return _prefs ??= new Dictionary<string, object>();
            }
        }
        /// <summary>
        /// Every setter writes the whole file at once here, whereas Unity keeps changes in memory
        /// until Save or quit.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = value; Save(); }
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static void SetFloat(string key, float value) => Set(key, (double)value);
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && (v is double || v is long) ? Convert.ToSingle(v) : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        public static void Save() { if (_prefs != null) File.WriteAllText(FilePath, JsonConvert.SerializeObject(_prefs, Formatting.Indented)); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int l) { } }
    public sealed class ColorUsageAttribute : PropertyAttribute { public ColorUsageAttribute(bool a) { } public ColorUsageAttribute(bool a, bool h) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type a, Type b) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } public AddComponentMenu(string menu, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DefaultExecutionOrder : Attribute { public DefaultExecutionOrder(int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    /// <summary>Art and media assets: blank placeholders.</summary>
    public class Sprite : Object { public Texture2D texture => null; public Rect rect => new Rect(0, 0, 1, 1); }
    public class Texture : Object { public int width => 1; public int height => 1; }
    public class Texture2D : Texture { public Texture2D(int w, int h) { } public Texture2D() { } }
    public class RenderTexture : Texture { }
    public class Material : Object { public Color color { get; set; } = Color.white; public void SetFloat(string n, float v) { } public void SetColor(string n, Color c) { } }
    /// <summary>
    /// Never returns null in this stub, unlike Unity, which gives null for a shader it cannot find.
    /// </summary>
    public class Shader : Object { public static Shader Find(string n) => new Shader(); }
    public class Font : Object { }
    public class Mesh : Object { }
    public class AnimationClip : Object { public float length => 1f; }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips => new AnimationClip[0]; }
    public class TextAsset : Object { public string text { get; set; } = ""; }

    public class AudioClip : Object { public float length => 1f; }
    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        /// <summary>Another clip stops the source.</summary>
        public AudioClip clip { get => _clip; set { if (value != _clip) isPlaying = false; _clip = value; } }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        /// <summary>Prints "[audio] NAME plays CLIP".</summary>
        public void Play() { isPlaying = clip != null; if (isPlaying) System.Console.WriteLine($"[audio] {name} plays {clip.name}"); }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volume) { }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
    }
}

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Returns any Camera in the scene here, not the first enabled one tagged MainCamera as
        /// Unity does.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// All three conversions return the point unchanged, with none of Unity's projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToViewportPoint(Vector3 p) => p;
    }
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; } = true;
        public static float dpi => 96;
    }
}
