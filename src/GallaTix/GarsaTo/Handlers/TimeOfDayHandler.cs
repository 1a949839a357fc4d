/*
 * Runs an in-game clock and switches between day and night. A coroutine adds frame time multiplied
 * by timeCountingMultiplier to runningTime, which is shown as mm:ss with the minute part acting as
 * the hour of a 24-step day. Crossing into minute 19, or back to minute 6, flips the TimeOfDay:
 * this tweens the post-process volume weight, lerps the ambient light colour, toggles the teleport
 * object, counts days and raises both the C# event and TimeOfDayEvent. When persistent is set, the
 * Save and Load game events write and read the clock through MMSaveLoadManager under a name
 * derived from this GameObject's name.
 */
using System;
using System.Collections;
using MoreMountains.Tools;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Rendering.Universal;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace GallaTix.GarsaTo.Handlers
{

    public class TimeOfDayHandler : MonoBehaviour, MMEventListener<MMGameEvent>
    {
        [Header("Dependencies")]
        [SerializeField] private HUDController hudController;
        
        [SerializeField] private Text[] timerTexts;
        [SerializeField] private PostProcessVolume weatherVolume;
        [SerializeField] private Light2D ambientLight;
        [SerializeField] private Light2D lampLight;
        [SerializeField] private Color _NightColour;
        /// <summary>
        /// Fixed white; only the night colour is set in the Inspector.
        /// </summary>
        private Color _DayColour = new Color(1f, 1f, 1f);
        [SerializeField] private int initialTime;
        [SerializeField] private int timeCountingMultiplier;
        [SerializeField] private GameObject ministeryTeleport;
        [SerializeField] protected bool persistent;

        protected SaveFileAndFolderGetter _saveFileAndFolderGetter;
        TimeOfDay currentTimeOfDay;
        TimeOfDay lastTimeOfDay;
        /// <summary>
        /// Clock value in display seconds: 60 units make one displayed minute, and 1440 units make
        /// a full day before the reset.
        /// </summary>
        private float runningTime;
        int minutes;
        int seconds;
        /// <summary>
        /// Incremented on each day-to-night switch and sent with TimeOfDayEvent.
        /// </summary>
        int _daysPassed;

        /// <summary>
        /// keeps the time counting loop running
        /// </summary>
        private bool runRoutine;
        
        /// <summary>
        /// Check if it has already executed the day/night changes
        /// </summary>
        private bool hasExecutedOnce;
        /// <summary>
        /// Set only by ExtractSerializedData from a loaded save; when true, Start keeps the loaded
        /// time instead of initialTime.
        /// </summary>
        private bool _timeSaved;
        /// <summary>
        /// Written by OnRoomEntered; while true, ColourChange skips the ambient colour lerp.
        /// </summary>
        private bool onRoom;

        public event Action<TimeOfDay> OnTimeOfDayChanged;
        public float ElapsedTime => runningTime;

        public static string _resourceItemPath = "Items/";
        public static string _saveFolderName = "InventoryEngine/";
        public static string _saveFileExtension = ".inventory";
        void Awake()
        {
            // Built in Awake, before OnEnable starts listening, so a Load event that arrives
            // before Start can already find the save file.
            _saveFileAndFolderGetter = new SaveFileAndFolderGetter(gameObject.name);
        }

        void Start()
        {
            hasExecutedOnce = false;
            runRoutine = true;
            // The clock always starts as Day, so an initial time in the night hours makes the
            // first tick switch to Night and count a day.
            currentTimeOfDay = TimeOfDay.Day;
            
            // Subscribed only here, so an invocation of OnTimeOfDayChanged before Start would not
            // tween the volume or update the icon.
            OnTimeOfDayChanged += TimeOfDayHandler_OnTimeOfDayChanged;

            // If a Load event handled before Start has set the time, that time is kept; otherwise
            // initialTime is used.
            if(!_timeSaved)
                SetTime(initialTime);
            
            StartCoroutine(TimeCounter());
        }

        private void TimeOfDayHandler_OnTimeOfDayChanged(TimeOfDay newTime)
        {
            // The enum's numeric value is the target weight, tweened from the current weight over
            // 3 seconds through UpdateTimeOfDay(float).
            LeanTween.value(gameObject, UpdateTimeOfDay, weatherVolume.weight, (float)newTime, 3f);
            hudController.UpdateIconDayOrNight(newTime);
        }

        private void UpdateTimeOfDay(float val)
        {
            weatherVolume.weight = val;
        }

        public void SetTime(float timeElapsed)
        {
            runningTime = timeElapsed;
        }
    
        /// <summary>
        /// the method that counts all the minutes and hours
        /// </summary>
        /// <returns></returns>
        private IEnumerator TimeCounter()
        {
            while (runRoutine)
            {
                // With a multiplier of 60, one real second adds 60 units, which is one displayed
                // minute.
                runningTime += Time.deltaTime * timeCountingMultiplier;
                UpdateTimerDisplay();
                UpdateTimeOfDay();
                // Yielding a float does not wait for that long; Unity resumes the coroutine on the
                // next frame, so the clock ticks once per frame.
                yield return 0.1f;
            }
        }

        /// <summary>
        /// checks if it is already day and updates the ui
        /// </summary>
        private void UpdateTimerDisplay()
        {
            // Example: runningTime 1230 gives minutes 20 and seconds 30, shown as 20:30.
            minutes = Mathf.FloorToInt(runningTime / 60);
            seconds = Mathf.FloorToInt(runningTime % 60);

            // The reset comes after minutes and seconds are computed, so this frame's text uses
            // the values from before the reset, and the next tick counts from zero.
            if (minutes >= 24)
            {
                runningTime = 0;
            }

            foreach (Text timerText in timerTexts)
            {
                timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            }

            hudController.UpdateTime(string.Format("{0:00}:{1:00}", minutes, seconds));
        }

        private void UpdateTimeOfDay()
        {
            // Night covers minutes 19 to 23 and 0 to 5; minutes 18 and 6 still count as day.
            if ((minutes > 18) || (minutes < 6))
            {
                if (!hasExecutedOnce)
                {
                    hasExecutedOnce = true;
                }

                // Acts only on the transition, so the steps below run once per night rather than
                // on every frame.
                if (currentTimeOfDay == TimeOfDay.Day)
                {
                    currentTimeOfDay = TimeOfDay.Night;
                    
                    if(ministeryTeleport != null)
                        ministeryTeleport.SetActive(false);
                    
                    ColourChange(true);
                    
                    AddDaysPassed();
                    
                    OnTimeOfDayChanged?.Invoke(currentTimeOfDay);

                    // When the state loaded from a save was Night, the night-start TimeOfDayEvent
                    // is not sent; lastTimeOfDay becomes Day again only at the next morning
                    // switch.
                    if (lastTimeOfDay == TimeOfDay.Night) return;
                    
                    TimeOfDayEvent.Trigger(currentTimeOfDay, _daysPassed);
                }
            }
            else
            {
                hasExecutedOnce = false;

                if (currentTimeOfDay == TimeOfDay.Night)
                {
                    currentTimeOfDay = TimeOfDay.Day;
                    lastTimeOfDay = TimeOfDay.Day;
                    
                    if(ministeryTeleport != null)
                        ministeryTeleport.SetActive(true);
                    
                    ColourChange(false);
                    
                    OnTimeOfDayChanged?.Invoke(currentTimeOfDay);
                    
                    TimeOfDayEvent.Trigger(currentTimeOfDay, _daysPassed);
                }
            }
        }

        private void AddDaysPassed()
        {
            _daysPassed++;
        }

        public void ColourChange(bool toNight)
        {
            if (!onRoom)
            {
                // The colour lerp starts one second after the switch, and it is skipped entirely
                // while the player is in a room.
                LeanTween.delayedCall(1f, () =>
                {
                    StartCoroutine(ColourLerp(toNight));
                });
            }
        }

        IEnumerator ColourLerp(bool toNight)
        {
            // rcp(1f) is 1, so t reaches 1 after about one second of frame time.
            float Speed = math.rcp(1f);
            float t = 0;

            // toNight true goes from day colour to night colour; false goes the other way.
            Color from = !toNight ? _NightColour : _DayColour;
            Color to = toNight ? _NightColour : _DayColour;

            // t can pass 1 on the last step, but Color.Lerp clamps t, so the final colour is
            // exactly the target.
            while (t <= 1.0f)
            {
                t += Time.deltaTime * Speed;
                SetColour(Color.Lerp(from, to, t));
                yield return new WaitForEndOfFrame();
            }

            yield return null;
        }

        void SetColour(Color newColor)
        {
            ambientLight.color = newColor;
        }

        public void DisableLights()
        {
            // Toggles the ambient light's parent object, so any siblings under that parent are
            // switched along with it.
            ambientLight.transform.parent.gameObject.SetActive(false);
        }

        public void EnableLights()
        {
            ambientLight.transform.parent.gameObject.SetActive(true);
        }

        public void OnRoomEntered(bool value)
        {
            PlayerOnRoomEvent.Trigger(value);

            // Inside a room the light is forced to the day colour; on leaving, the colour for the
            // current time is set at once, without a lerp.
            if (value)
            {
                SetColour(_DayColour);
            }
            else
            {
                SetColour(currentTimeOfDay == TimeOfDay.Day ? _DayColour : _NightColour);
            }

            // Set after the colour so that later ColourChange calls know whether to lerp.
            onRoom = value;
        }
        
        public void SaveHour()
        {
            TimeOfDayData hour = new TimeOfDayData();
            hour.currentTimeSaved = runningTime;
            // timeSaved is written as true so that a later load tells Start to keep this time.
            hour.timeSaved = true;
            hour.currentTime = currentTimeOfDay;
            
            string saveFileName = _saveFileAndFolderGetter.DetermineSaveName(_saveFileExtension);
            string saveFolderName = _saveFileAndFolderGetter.DetermineUserNameFolder(_saveFolderName);
            
            MMSaveLoadManager.Save(hour, saveFileName, saveFolderName);
        }
        
        public void LoadHour()
        {
            string saveFileName = _saveFileAndFolderGetter.DetermineSaveName(_saveFileExtension);
            string saveFolderName = _saveFileAndFolderGetter.DetermineUserNameFolder(_saveFolderName);
            
            // A null result leaves the clock unchanged, because ExtractSerializedData returns
            // early.
            TimeOfDayData savedHour = (TimeOfDayData) MMSaveLoadManager.Load(typeof(TimeOfDayData), saveFileName, saveFolderName);
            
            ExtractSerializedData(savedHour);
        }

        protected virtual void ExtractSerializedData(TimeOfDayData serializedData)
        {
            if (serializedData == null)
            {
                return;
            }

            SetTime(serializedData.currentTimeSaved);
            _timeSaved = serializedData.timeSaved;
            lastTimeOfDay = serializedData.currentTime;
        }
        
        public void OnMMEvent(MMGameEvent eventType)
        {
            // Both events are ignored unless persistent is set in the Inspector.
            if (eventType.EventName == "Save" && persistent)
            {
                SaveHour();
            }

            if (eventType.EventName == "Load" && persistent)
            {
                LoadHour();
            }
        }

        protected virtual void OnEnable()
        {
            this.MMEventStartListening<MMGameEvent>();
            // The clock starts in Start; a re-enable after it restarts the count stopped in OnDisable.
            if (runRoutine) StartCoroutine(TimeCounter());
        }
        
        protected virtual void OnDisable()
        {
            this.MMEventStopListening<MMGameEvent>();
            // Also stops the clock and any colour lerp; re-enabling restarts the clock only.
            StopAllCoroutines();
        }
    }
}
