// Stand-in for MoreMountains.Tools' fades and tween curves: MMFade, MMFadeEvent/MMFadeInEvent/MMFadeOutEvent, MMTween, MMTweenType.
using System;
using System.Collections;
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMTween
    {
        /// <summary>
        /// This stub has seven curves, and Evaluate treats any other value as linear.
        /// MoreMountains' MMTweenCurve lists many more, such as sine, bounce and elastic curves.
        /// </summary>
        public enum MMTweenCurve
        {
            LinearTween, EaseInQuadratic, EaseOutQuadratic, EaseInOutQuadratic,
            EaseInCubic, EaseOutCubic, EaseInOutCubic
        }

        /// <summary>The curve's value at t in 0..1.</summary>
        public static float Evaluate(float t, MMTweenCurve curve)
        {
            t = Mathf.Clamp01(t);
            switch (curve)
            {
                case MMTweenCurve.EaseInQuadratic: return t * t;
                case MMTweenCurve.EaseOutQuadratic: return 1 - (1 - t) * (1 - t);
                case MMTweenCurve.EaseInOutQuadratic: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case MMTweenCurve.EaseInCubic: return t * t * t;
                case MMTweenCurve.EaseOutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case MMTweenCurve.EaseInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
                default: return t;
            }
        }
    }

    public enum MMTweenDefinitionTypes { MMTween, AnimationCurve }

    /// <summary>An easing curve, chosen in the inspector.</summary>
    [Serializable]
    public class MMTweenType
    {
        public MMTweenDefinitionTypes MMTweenDefinitionType = MMTweenDefinitionTypes.MMTween;
        public MMTween.MMTweenCurve MMTweenCurve = MMTween.MMTweenCurve.LinearTween;
        public MMTweenType() { }
        public MMTweenType(MMTween.MMTweenCurve curve) { MMTweenCurve = curve; }
        /// <summary>
        /// The definition type is ignored and this stub has no AnimationCurve, so the enum curve is
        /// always used. MoreMountains' MMTweenType evaluates its AnimationCurve when that type is
        /// chosen.
        /// </summary>
        public float Evaluate(float t) => MMTween.Evaluate(t, MMTweenCurve);
    }

    public static class MMFade
    {
        /// <summary>Moves a CanvasGroup's alpha to the target over the duration (a coroutine).</summary>
        public static IEnumerator FadeCanvasGroup(CanvasGroup target, float duration, float targetAlpha, bool unscaled = true)
        {
            if (target == null) yield break;
            float start = target.alpha, elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                if (target == null) yield break;
                target.alpha = Mathf.Lerp(start, targetAlpha, elapsed / duration);
                yield return null;
            }
            target.alpha = targetAlpha;
        }
    }

    /// <summary>Asks the fader of that ID to fade to an alpha.</summary>
    public struct MMFadeEvent
    {
        public int ID;
        public float Duration;
        public float TargetAlpha;
        public MMTweenType Curve;
        public bool IgnoreTimeScale;
        public Vector3 WorldPosition;
        public MMFadeEvent(float duration, float targetAlpha, MMTweenType tween, int id = 0, bool ignoreTimeScale = true, Vector3 worldPosition = new Vector3())
        { ID = id; Duration = duration; TargetAlpha = targetAlpha; Curve = tween; IgnoreTimeScale = ignoreTimeScale; WorldPosition = worldPosition; }
        public static void Trigger(float duration, float targetAlpha, MMTweenType tween, int id = 0, bool ignoreTimeScale = true, Vector3 worldPosition = new Vector3())
            => MMEventManager.TriggerEvent(new MMFadeEvent(duration, targetAlpha, tween, id, ignoreTimeScale, worldPosition));
    }

    /// <summary>Asks the fader of that ID to fade in (cover the screen).</summary>
    public struct MMFadeInEvent
    {
        public int ID;
        public float Duration;
        public MMTweenType Curve;
        public bool IgnoreTimeScale;
        public Vector3 WorldPosition;
        public MMFadeInEvent(float duration, MMTweenType tween, int id = 0, bool ignoreTimeScale = true, Vector3 worldPosition = new Vector3())
        { ID = id; Duration = duration; Curve = tween; IgnoreTimeScale = ignoreTimeScale; WorldPosition = worldPosition; }
        public static void Trigger(float duration, MMTweenType tween, int id = 0, bool ignoreTimeScale = true, Vector3 worldPosition = new Vector3())
            => MMEventManager.TriggerEvent(new MMFadeInEvent(duration, tween, id, ignoreTimeScale, worldPosition));
    }

    /// <summary>Asks the fader of that ID to fade out (uncover the screen).</summary>
    public struct MMFadeOutEvent
    {
        public int ID;
        public float Duration;
        public MMTweenType Curve;
        public bool IgnoreTimeScale;
        public Vector3 WorldPosition;
        public MMFadeOutEvent(float duration, MMTweenType tween, int id = 0, bool ignoreTimeScale = true, Vector3 worldPosition = new Vector3())
        { ID = id; Duration = duration; Curve = tween; IgnoreTimeScale = ignoreTimeScale; WorldPosition = worldPosition; }
        public static void Trigger(float duration, MMTweenType tween, int id = 0, bool ignoreTimeScale = true, Vector3 worldPosition = new Vector3())
            => MMEventManager.TriggerEvent(new MMFadeOutEvent(duration, tween, id, ignoreTimeScale, worldPosition));
    }
}
