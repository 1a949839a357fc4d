// Stand-in for MoreMountains.Tools' MMProgressBar: a 0..1 bar that moves toward its target over frames and raises events when it stops; `show` prints it.
using UnityEngine;
using UnityEngine.Events;

namespace MoreMountains.Tools
{
    public class MMProgressBar : MonoBehaviour, IShown
    {
        /// <summary>Seconds (unscaled) the bar takes to move its whole length.</summary>
        public float FullMovementDuration = 0.5f;
        [MMReadOnly] public float BarProgress;
        [MMReadOnly] public float BarTarget;
        public UnityEvent OnBarMovementIncreasingStart = new UnityEvent();
        public UnityEvent OnBarMovementIncreasingStop = new UnityEvent();
        public UnityEvent OnBarMovementDecreasingStart = new UnityEvent();
        public UnityEvent OnBarMovementDecreasingStop = new UnityEvent();

        int _moving; // +1 rising, -1 falling, 0 still

        /// <summary>Moves the bar toward current within min..max.</summary>
        public virtual void UpdateBar(float currentValue, float minValue, float maxValue) => UpdateBar01(Normalize(currentValue, minValue, maxValue));

        public virtual void UpdateBar01(float normalizedValue)
        {
            BarTarget = Mathf.Clamp01(normalizedValue);
            int direction = BarTarget > BarProgress ? 1 : BarTarget < BarProgress ? -1 : 0;
            if (direction == _moving || direction == 0) return;
            if (_moving != 0) Stopped();
            _moving = direction;
            (direction > 0 ? OnBarMovementIncreasingStart : OnBarMovementDecreasingStart)?.Invoke();
        }

        /// <summary>Puts the bar there at once, without events.</summary>
        public virtual void SetBar(float currentValue, float minValue, float maxValue) => SetBar01(Normalize(currentValue, minValue, maxValue));
        public virtual void SetBar01(float normalizedValue) { BarProgress = BarTarget = Mathf.Clamp01(normalizedValue); _moving = 0; }

        static float Normalize(float v, float min, float max) => max == min ? 0f : Mathf.Clamp01((v - min) / (max - min));

        protected virtual void Update()
        {
            if (_moving == 0) return;
            BarProgress = Mathf.MoveTowards(BarProgress, BarTarget, Time.unscaledDeltaTime / Mathf.Max(FullMovementDuration, 1e-4f));
            if (BarProgress == BarTarget) Stopped();
        }

        void Stopped()
        {
            int was = _moving;
            _moving = 0;
            (was > 0 ? OnBarMovementIncreasingStop : OnBarMovementDecreasingStop)?.Invoke();
        }

        string IShown.Show() => $"bar {name}: {BarProgress:0.00}";
    }
}
