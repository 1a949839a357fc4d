// Stand-in for MoreMountains.Feedbacks: MMFeedbacks/MMF_Player play their feedbacks, then complete after the longest one (OnPlay, OnComplete); MMF_Flicker, MMF_Fade.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;

namespace MoreMountains.Feedbacks
{
    [Serializable]
    public class MMFeedbacksEvents
    {
        public UnityEvent OnPlay = new UnityEvent();
        public UnityEvent OnComplete = new UnityEvent();
    }

    /// <summary>
    /// Plays a set of feedbacks: OnPlay, each active feedback after its InitialDelay, then OnComplete once the longest
    /// (delay + duration) has passed in game time. A player with no timed feedback completes after DefaultDuration.
    /// </summary>
    public class MMFeedbacks : MonoBehaviour
    {
        public const float DefaultDuration = 0.5f;
        public MMFeedbacksEvents Events = new MMFeedbacksEvents();
        public bool IsPlaying { get; protected set; }
        public float FeedbacksIntensity = 1f;

        protected Coroutine _playing;
        protected bool _initialized;

        /// <summary>
        /// A plain MMFeedbacks has no feedbacks in this stub, so playing it only raises OnPlay and
        /// then OnComplete after DefaultDuration, unlike the library, whose MMFeedbacks plays its
        /// own list of MMFeedback components.
        /// </summary>
        protected virtual IEnumerable<MMF_Feedback> ActiveFeedbacks => Enumerable.Empty<MMF_Feedback>();

        public virtual float TotalDuration
        {
            get
            {
                float d = ActiveFeedbacks.Select(f => f.InitialDelay + f.FeedbackDuration).DefaultIfEmpty(0f).Max();
                return d > 0f ? d : DefaultDuration;
            }
        }

        protected virtual void Start() { if (!_initialized) Initialization(); }

        public virtual void Initialization() => Initialization(gameObject);
        public virtual void Initialization(GameObject owner)
        {
            _initialized = true;
            foreach (var f in ActiveFeedbacks) f.Initialization(this as MMF_Player);
        }

        public virtual void PlayFeedbacks() => PlayFeedbacks(transform.position, FeedbacksIntensity);

        /// <summary>
        /// The stub ignores forceRevert, unlike the library, where it plays the feedbacks in the
        /// reverse direction.
        /// </summary>
        public virtual void PlayFeedbacks(Vector3 position, float feedbacksIntensity = 1f, bool forceRevert = false)
        {
            if (!gameObject.activeInHierarchy) return; // a disabled player plays nothing, as its coroutine could not run
            if (!_initialized) Initialization();
            if (_playing != null) StopCoroutine(_playing);
            _playing = StartCoroutine(PlayCo(position, feedbacksIntensity));
        }

        IEnumerator PlayCo(Vector3 position, float intensity)
        {
            IsPlaying = true;
            Events.OnPlay?.Invoke();
            var feedbacks = ActiveFeedbacks.ToList();
            float total = TotalDuration, elapsed = 0f;
            var pending = new List<MMF_Feedback>(feedbacks);
            while (true)
            {
                foreach (var f in pending.Where(f => f.InitialDelay <= elapsed + 1e-5f).ToList()) { pending.Remove(f); f.Play(position, intensity); }
                if (pending.Count == 0 && elapsed >= total - 1e-5f) break;
                yield return null;
                // Elapsed time is always scaled game time in this stub, unlike the library, where
                // a feedback's timing settings can make it run on unscaled time.
                elapsed += Time.deltaTime;
            }
            _playing = null;
            IsPlaying = false;
            Events.OnComplete?.Invoke();
        }

        public virtual void StopFeedbacks() => StopFeedbacks(transform.position);
        public virtual void StopFeedbacks(Vector3 position, float feedbacksIntensity = 1f)
        {
            if (_playing != null) StopCoroutine(_playing);
            _playing = null;
            IsPlaying = false;
            foreach (var f in ActiveFeedbacks) f.Stop(position, feedbacksIntensity);
        }

        public virtual void ResetFeedbacks() { foreach (var f in ActiveFeedbacks) f.ResetFeedback(); }

        protected virtual void OnDisable() { if (IsPlaying) StopFeedbacks(); }
    }

    /// <summary>The feedback player whose feedbacks are a list of MMF_Feedback.</summary>
    public class MMF_Player : MMFeedbacks
    {
        [SerializeReference] public List<MMF_Feedback> FeedbacksList = new List<MMF_Feedback>();

        protected override IEnumerable<MMF_Feedback> ActiveFeedbacks => FeedbacksList.Where(f => f != null && f.Active);

        public T GetFeedbackOfType<T>() where T : MMF_Feedback => FeedbacksList.OfType<T>().FirstOrDefault();
        public void AddFeedback(MMF_Feedback feedback) { FeedbacksList.Add(feedback); if (_initialized) feedback.Initialization(this); }
    }

    /// <summary>One thing a player does when played.</summary>
    [Serializable]
    public abstract class MMF_Feedback
    {
        public bool Active = true;
        public string Label = "";
        /// <summary>Seconds after the player starts before this one plays.</summary>
        public float InitialDelay;
        public MMF_Player Owner { get; protected set; }
        public virtual float FeedbackDuration { get => 0f; set { } }

        public virtual void Initialization(MMF_Player owner) { Owner = owner; CustomInitialization(owner); }
        public virtual void Play(Vector3 position, float feedbacksIntensity = 1f) { if (Active) CustomPlayFeedback(position, feedbacksIntensity); }
        public virtual void Stop(Vector3 position, float feedbacksIntensity = 1f) => CustomStopFeedback(position, feedbacksIntensity);
        public virtual void ResetFeedback() { }

        protected virtual void CustomInitialization(MMF_Player owner) { }
        protected abstract void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1f);
        protected virtual void CustomStopFeedback(Vector3 position, float feedbacksIntensity = 1f) { }
    }

    /// <summary>Makes a renderer blink (enabled on and off) for a while, then restores it.</summary>
    [Serializable]
    public class MMF_Flicker : MMF_Feedback
    {
        public Renderer BoundRenderer;
        public float FlickerDuration = 0.2f;
        public float FlickerPeriod = 0.04f;
        public override float FeedbackDuration { get => FlickerDuration; set => FlickerDuration = value; }

        Coroutine _co;
        bool _initialEnabled = true;

        protected override void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1f)
        {
            if (BoundRenderer == null || Owner == null || !Owner.isActiveAndEnabled) return;
            if (_co != null) { Owner.StopCoroutine(_co); BoundRenderer.enabled = _initialEnabled; }
            _initialEnabled = BoundRenderer.enabled;
            _co = Owner.StartCoroutine(Flicker());
        }

        /// <summary>
        /// The stub blinks by toggling renderer.enabled, unlike the library's MMF_Flicker, which
        /// flickers the renderer's material colour.
        /// </summary>
        IEnumerator Flicker()
        {
            float elapsed = 0f, sincePeriod = 0f;
            while (elapsed < FlickerDuration && BoundRenderer != null)
            {
                if (sincePeriod >= FlickerPeriod) { BoundRenderer.enabled = !BoundRenderer.enabled; sincePeriod = 0f; }
                yield return null;
                elapsed += Time.deltaTime;
                sincePeriod += Time.deltaTime;
            }
            if (BoundRenderer != null) BoundRenderer.enabled = _initialEnabled;
            _co = null;
        }

        protected override void CustomStopFeedback(Vector3 position, float feedbacksIntensity = 1f)
        {
            if (_co != null && Owner != null) Owner.StopCoroutine(_co);
            _co = null;
            if (BoundRenderer != null) BoundRenderer.enabled = _initialEnabled;
        }
    }

    /// <summary>Raises a fade event for the faders of its ID: fade in, fade out, or to a target alpha.</summary>
    [Serializable]
    public class MMF_Fade : MMF_Feedback
    {
        public enum FadeTypes { FadeIn, FadeOut, Custom }
        public FadeTypes FadeType = FadeTypes.FadeIn;
        public int ID;
        public float Duration = 1f;
        public float TargetAlpha = 1f;
        public MMTweenType Curve = new MMTweenType(MMTween.MMTweenCurve.EaseInCubic);
        public bool IgnoreTimeScale = true;
        public override float FeedbackDuration { get => Duration; set => Duration = value; }

        protected override void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1f)
        {
            switch (FadeType)
            {
                case FadeTypes.FadeIn: MMFadeInEvent.Trigger(Duration, Curve, ID, IgnoreTimeScale, position); break;
                case FadeTypes.FadeOut: MMFadeOutEvent.Trigger(Duration, Curve, ID, IgnoreTimeScale, position); break;
                default: MMFadeEvent.Trigger(Duration, TargetAlpha, Curve, ID, IgnoreTimeScale, position); break;
            }
        }
    }
}
