// Stand-in for TopDownEngine's managers: TopDownEngineEvent, InputManager (fed by the console's keys), LevelManager (players, spawn, respawn, level changes, the `goto`/`where` commands), GameManager (pause, persistent character), GUIManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// This enum holds only some of TopDownEngine's event types. Types such as LevelComplete or
    /// GameOver cannot be raised or handled here.
    /// </summary>
    public enum TopDownEngineEventTypes
    {
        SpawnCharacterStarts, LevelStart, LevelEnd, SpawnComplete, PlayerDeath, RespawnStarted, RespawnComplete,
        Pause, UnPause, PauseNoMenu, TogglePause
    }

    public struct TopDownEngineEvent
    {
        public TopDownEngineEventTypes EventType;
        public Character OriginCharacter;
        public TopDownEngineEvent(TopDownEngineEventTypes eventType, Character originCharacter) { EventType = eventType; OriginCharacter = originCharacter; }
        public static void Trigger(TopDownEngineEventTypes eventType, Character originCharacter) => MMEventManager.TriggerEvent(new TopDownEngineEvent(eventType, originCharacter));
    }

    /// <summary>PrimaryMovement from the Horizontal/Vertical axes and one button per input name, read once a frame on first use.</summary>
    public class InputManager : MMSingleton<InputManager>
    {
        public enum InputForcedModes { None, Mobile, Desktop }
        public string PlayerID = "Player1";
        public bool InputDetectionActive = true;
        /// <summary>
        /// InputForcedMode has no effect in this stub. In TopDownEngine it forces mobile or desktop
        /// controls.
        /// </summary>
        public InputForcedModes InputForcedMode = InputForcedModes.None;

        readonly Dictionary<string, MMInput.IMButton> _buttons = new Dictionary<string, MMInput.IMButton>();
        Vector2 _primaryMovement;
        int _frame = -1;

        public MMInput.IMButton InteractButton => Button("Interact");
        public MMInput.IMButton PauseButton => Button("Pause");
        public MMInput.IMButton SwitchWeaponButton => Button("SwitchWeapon");
        public MMInput.IMButton SwitchCharacterButton => Button("SwitchCharacter");
        public MMInput.IMButton ShootButton => Button("Shoot");
        public Vector2 PrimaryMovement { get { Refresh(); return _primaryMovement; } }

        /// <summary>Sets the movement for this frame (input overwrites it next frame).</summary>
        public virtual void SetMovement(Vector2 movement) { Refresh(); _primaryMovement = movement; }

        MMInput.IMButton Button(string name)
        {
            Refresh();
            if (!_buttons.TryGetValue(name, out var b)) { _buttons[name] = b = new MMInput.IMButton(PlayerID, name); Read(name, b); }
            return b;
        }

        void Refresh()
        {
            if (_frame == Time.frameCount) return;
            _frame = Time.frameCount;
            bool live = InputDetectionActive && isActiveAndEnabled;
            // The axes are read as plain Horizontal and Vertical, with no PlayerID prefix.
            // TopDownEngine reads PlayerID followed by _Horizontal and _Vertical, so each player
            // has its own axes.
            _primaryMovement = live ? new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")) : Vector2.zero;
            foreach (var kv in _buttons)
                if (live) Read(kv.Key, kv.Value); else kv.Value.State.ChangeState(MMInput.ButtonStates.Off);
        }

        void Read(string name, MMInput.IMButton b)
        {
            if (!InputDetectionActive || !isActiveAndEnabled) { b.State.ChangeState(MMInput.ButtonStates.Off); return; }
            var s = Input.Pressed(name) ? MMInput.ButtonStates.ButtonDown : Input.Held(name) ? MMInput.ButtonStates.ButtonPressed
                : Input.Released(name) ? MMInput.ButtonStates.ButtonUp : MMInput.ButtonStates.Off;
            b.State.ChangeState(s);
        }
    }

    /// <summary>Finds or spawns the player characters, raises LevelStart and (in the level opened, not in a scene loaded additively) "Load", respawns players after death, changes levels.</summary>
    public class LevelManager : MMSingleton<LevelManager>, MMEventListener<TopDownEngineEvent>
    {
        public Character[] PlayerPrefabs = new Character[0];
        public List<Character> SceneCharacters = new List<Character>();
        [NonSerialized] public Transform InitialSpawnPoint;
        /// <summary>Where a GoToLevelEntryPoint with PointOfEntryIndex i puts the player in this level.</summary>
        public List<Transform> PointsOfEntry = new List<Transform>();
        public float RespawnDelay = 2f;
        public MMLoadScene.LoadingSceneModes LoadingSceneMode = MMLoadScene.LoadingSceneModes.MMSceneLoadingManager;
        public string LoadingSceneName = "MMAdditiveLoadingScreen";

        List<Character> _players;
        readonly Dictionary<Character, Vector3> _spawnPositions = new Dictionary<Character, Vector3>();

        public List<Character> Players { get { EnsurePlayers(); return _players; } }

        protected override void Awake()
        {
            base.Awake();
            RegisterCommands();
            EnsurePlayers();
        }

        protected virtual void Start()
        {
            _ = GameManager.Instance; // made here when the scene has none: a level always has one
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.SpawnCharacterStarts, null);
            foreach (var p in Players) TopDownEngineEvent.Trigger(TopDownEngineEventTypes.SpawnComplete, p);
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.LevelStart, null);
            if (gameObject.scene == SceneManager.GetActiveScene()) MMGameEvent.Trigger("Load"); // not again for a scene loaded additively
        }

        protected virtual void OnEnable() => this.MMEventStartListening<TopDownEngineEvent>();
        protected virtual void OnDisable() => this.MMEventStopListening<TopDownEngineEvent>();

        void EnsurePlayers()
        {
            if (_players != null) { _players.RemoveAll(p => p == null); return; }
            _players = new List<Character>();
            var persistent = GameManager.HasInstance ? GameManager.Instance.PersistentCharacter : null;
            var found = FindObjectsOfType<Character>().Where(c => c.CharacterType == Character.CharacterTypes.Player).ToList();
            if (persistent != null)
            {
                _players.Add(persistent);
                foreach (var c in found.Where(c => c != persistent)) Destroy(c.gameObject);
            }
            else if (PlayerPrefabs.Length > 0)
            {
                var at = InitialSpawnPoint != null ? InitialSpawnPoint.position : transform.position;
                foreach (var prefab in PlayerPrefabs.Where(p => p != null))
                {
                    var c = Instantiate(prefab, at, Quaternion.identity);
                    c.name = prefab.name;
                    if (!c.gameObject.activeSelf) c.gameObject.SetActive(true);
                    _players.Add(c);
                }
            }
            else _players.AddRange(SceneCharacters.Count > 0 ? SceneCharacters.Where(c => c != null) : found);

            int entry = -1;
            bool hasEntry = GameManager.HasInstance && GameManager.Instance.TakePointOfEntry(SceneManager.GetActiveScene().name, out entry);
            Transform spawn = hasEntry && entry >= 0 && entry < PointsOfEntry.Count && PointsOfEntry[entry] != null ? PointsOfEntry[entry] : InitialSpawnPoint;
            foreach (var p in _players)
            {
                if (spawn != null) p.transform.position = new Vector3(spawn.position.x, spawn.position.y, p.transform.position.z);
                _spawnPositions[p] = p.transform.position;
            }
        }

        public virtual void OnMMEvent(TopDownEngineEvent e)
        {
            if (e.EventType == TopDownEngineEventTypes.PlayerDeath) StartCoroutine(RespawnLater());
            else if (e.EventType == TopDownEngineEventTypes.RespawnStarted) RespawnPlayers();
        }

        IEnumerator RespawnLater()
        {
            yield return new WaitForSeconds(RespawnDelay);
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.RespawnStarted, null);
        }

        /// <summary>Every player back at the spawn point (or where it started), revived.</summary>
        protected virtual void RespawnPlayers()
        {
            foreach (var p in Players.ToList())
            {
                var at = InitialSpawnPoint != null ? InitialSpawnPoint.position : _spawnPositions.TryGetValue(p, out var v) ? v : p.transform.position;
                var orientation = p.FindAbility<CharacterOrientation2D>();
                p.RespawnAt(at, orientation != null ? orientation.InitialFacingDirection : Character.FacingDirections.East);
                TopDownEngineEvent.Trigger(TopDownEngineEventTypes.RespawnComplete, p);
            }
        }

        public virtual void GotoLevel(string levelName) => ChangeLevel(levelName, LoadingSceneMode, LoadingSceneName);

        /// <summary>Ends the level (LevelEnd, and "Save" when in a level) and loads the next one the given way.</summary>
        internal static void ChangeLevel(string levelName, MMLoadScene.LoadingSceneModes mode, string loadingSceneName)
        {
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.LevelEnd, null);
            if (HasInstance) MMGameEvent.Trigger("Save");
            switch (mode)
            {
                case MMLoadScene.LoadingSceneModes.MMSceneLoadingManager: MMSceneLoadingManager.LoadScene(levelName); break;
                case MMLoadScene.LoadingSceneModes.MMAdditiveSceneLoadingManager: MMAdditiveSceneLoadingManager.LoadScene(levelName, loadingSceneName, ThreadPriority.High); break;
                default: SceneManager.LoadScene(levelName); break;
            }
        }

        // ---------- console: goto NAME, where ----------
        static void RegisterCommands()
        {
            Player.Commands["goto"] = name =>
            {
                var player = HasInstance ? Current.Players.FirstOrDefault() : null;
                var target = GameObject.Find(name);
                if (player == null) { Console.WriteLine("[player] no player character"); return; }
                if (target == null) { Console.WriteLine($"[player] nothing named '{name}'"); return; }
                var p = target.transform.position;
                player.transform.position = new Vector3(p.x, p.y, player.transform.position.z);
                var controller = player.GetComponent<TopDownController>();
                if (controller != null) controller.SetMovement(Vector3.zero);
            };
            Player.Commands["where"] = _ =>
            {
                var player = HasInstance ? Current.Players.FirstOrDefault() : null;
                if (player != null) Console.WriteLine($"player: {(Vector2)player.transform.position}");
                foreach (var go in FindObjectsOfType<Collider2D>().Where(c => c.enabled).Select(c => c.gameObject).Distinct())
                    Console.WriteLine($"{go.name}: {(Vector2)go.transform.position}");
            };
        }
    }

    /// <summary>Pauses (time scale 0, pause screen, players paused) on Pause/TogglePause events, resumes on UnPause; keeps the persistent character and the next point of entry.</summary>
    public class GameManager : MMPersistentSingleton<GameManager>, MMEventListener<TopDownEngineEvent>
    {
        public enum PauseMethods { PauseMenu, NoPauseMenu }
        public bool Paused { get; protected set; }
        public Character PersistentCharacter { get; protected set; }
        float _timeScaleBeforePause = 1f;
        (string level, int index)? _pointOfEntry;

        protected virtual void OnEnable() => this.MMEventStartListening<TopDownEngineEvent>();
        protected virtual void OnDisable() => this.MMEventStopListening<TopDownEngineEvent>();

        public virtual void OnMMEvent(TopDownEngineEvent e)
        {
            if (_instance != this) return;
            switch (e.EventType)
            {
                case TopDownEngineEventTypes.TogglePause:
                    TopDownEngineEvent.Trigger(Paused ? TopDownEngineEventTypes.UnPause : TopDownEngineEventTypes.Pause, null);
                    break;
                case TopDownEngineEventTypes.Pause: Pause(PauseMethods.PauseMenu, false); break;
                case TopDownEngineEventTypes.PauseNoMenu: Pause(PauseMethods.NoPauseMenu, false); break;
                case TopDownEngineEventTypes.UnPause: UnPause(); break;
            }
        }

        public virtual void Pause(PauseMethods pauseMethod = PauseMethods.PauseMenu, bool unpauseIfPaused = true)
        {
            if (Paused) { if (unpauseIfPaused) UnPause(); return; }
            Paused = true;
            _timeScaleBeforePause = Time.timeScale > 0 ? Time.timeScale : 1f;
            Time.timeScale = 0f;
            var gui = GUIManager.TryGetInstance();
            if (pauseMethod == PauseMethods.PauseMenu && gui != null) gui.SetPauseScreen(true);
            foreach (var pause in PlayerPauses()) pause.PauseCharacter();
        }

        public virtual void UnPause(PauseMethods pauseMethod = PauseMethods.PauseMenu)
        {
            var gui = GUIManager.TryGetInstance();
            if (gui != null) gui.SetPauseScreen(false);
            if (!Paused) return;
            Paused = false;
            Time.timeScale = _timeScaleBeforePause;
            foreach (var pause in PlayerPauses()) pause.UnPauseCharacter();
        }

        IEnumerable<CharacterPause> PlayerPauses() =>
            LevelManager.HasInstance ? LevelManager.Current.Players.Select(p => p.FindAbility<CharacterPause>()).Where(p => p != null).ToList() : Enumerable.Empty<CharacterPause>();

        /// <summary>The character survives level loads and replaces the next level's player.</summary>
        public virtual void SetPersistentCharacter(Character newCharacter)
        {
            if (newCharacter == null) return;
            newCharacter.transform.SetParent(null);
            DontDestroyOnLoad(newCharacter.gameObject);
            PersistentCharacter = newCharacter;
        }

        public virtual void DestroyPersistentCharacter()
        {
            if (PersistentCharacter != null) Destroy(PersistentCharacter.gameObject);
            PersistentCharacter = null;
        }

        /// <summary>
        /// The facing direction is dropped in this stub, so only the level name and entry index are
        /// kept. TopDownEngine also stores the facing direction and turns the player that way on
        /// arrival.
        /// </summary>
        public virtual void StorePointsOfEntry(string levelName, int entryIndex, Character.FacingDirections facingDirection) => _pointOfEntry = (levelName, entryIndex);

        internal bool TakePointOfEntry(string levelName, out int index)
        {
            index = -1;
            if (_pointOfEntry == null || _pointOfEntry.Value.level != levelName) return false;
            index = _pointOfEntry.Value.index;
            _pointOfEntry = null;
            return true;
        }
    }

    /// <summary>The pause screen, and the health bars that follow the player characters' health (set at start, moved on each change).</summary>
    public class GUIManager : MMSingleton<GUIManager>, MMEventListener<HealthChangeEvent>
    {
        public GameObject PauseScreen;
        public MMProgressBar[] HealthBars = new MMProgressBar[0];
        public virtual void SetPauseScreen(bool state) { if (PauseScreen != null) PauseScreen.SetActive(state); }

        /// <summary>
        /// playerID is ignored here, so every bar shows the given values. TopDownEngine updates
        /// only the bars whose PlayerID matches.
        /// </summary>
        public virtual void UpdateHealthBar(float currentHealth, float minHealth, float maxHealth, string playerID)
        {
            foreach (var bar in HealthBars) if (bar != null) bar.UpdateBar(currentHealth, minHealth, maxHealth);
        }

        protected virtual void Start()
        {
            if (!LevelManager.HasInstance) return;
            foreach (var p in LevelManager.Current.Players)
                if (p.CharacterHealth != null) foreach (var bar in HealthBars) if (bar != null) bar.SetBar(p.CharacterHealth.CurrentHealth, 0f, p.CharacterHealth.MaximumHealth);
        }

        protected virtual void OnEnable() => this.MMEventStartListening<HealthChangeEvent>();
        protected virtual void OnDisable() => this.MMEventStopListening<HealthChangeEvent>();

        public virtual void OnMMEvent(HealthChangeEvent e)
        {
            var character = e.AffectedHealth != null ? e.AffectedHealth.GetComponentInParent<Character>() : null;
            if (character != null && character.CharacterType == Character.CharacterTypes.Player)
                UpdateHealthBar(e.NewHealth, 0f, e.AffectedHealth.MaximumHealth, character.PlayerID);
        }
    }
}
