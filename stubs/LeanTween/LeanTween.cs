// Stand-in for LeanTween: tweens, delayed calls and sequences that run over the player's frames on a hidden "~LeanTween" object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
    easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc,
    easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic,
    easeSpring, easeShake, punch, once, clamp, pingPong, animationCurve
}

/// <summary>One tween: waits its delay, then runs its time, applying the eased progress and calling onComplete at the end.</summary>
public class LTDescr
{
    static int _nextId = 1;
    public int id { get; } = _nextId++;
    internal float time, delay;
    internal double elapsed;
    internal bool started, ignoreTimeScale, done;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal GameObject target;
    internal bool hasTarget;
    internal Action onStart;                 // reads the from-values when the delay is over
    internal Action<float> apply;            // applies eased progress 0..1
    internal float from, to;                 // for value tweens
    internal Action<float> onUpdateFloat;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType e) { ease = e; return this; }
    public LTDescr setDelay(float d) { delay = d; return this; }
    public LTDescr setIgnoreTimeScale(bool ignore) { ignoreTimeScale = ignore; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
    public LTDescr setOnUpdate(Action<float> action) { onUpdateFloat = action; return this; }

    /// <summary>
    /// Only the quad, cubic and sine eases are computed in this stub; every other type, such as
    /// easeOutBack, easeOutBounce, easeOutElastic, easeSpring or punch, falls to the default and
    /// runs linearly, unlike LeanTween, which gives each of them its own curve.
    /// </summary>
    internal static float Ease(LeanTweenType e, float t)
    {
        switch (e)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2 - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: { var u = t - 1; return u * u * u + 1; }
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : (t - 1) * (2 * t - 2) * (2 * t - 2) + 1;
            case LeanTweenType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
            default: return t;
        }
    }

    /// <summary>Advances by dt; returns true when finished.</summary>
    internal bool Advance(float dt)
    {
        elapsed += dt;
        if (elapsed + 1e-6 < delay) return false;
        if (!started) { started = true; onStart?.Invoke(); }
        float t = time <= 0 ? 1f : Mathf.Clamp01((float)((elapsed - delay) / time));
        if (elapsed - delay + 1e-6 >= time) t = 1f;
        float e = t >= 1f ? 1f : Ease(ease, t);
        apply?.Invoke(e);
        if (onUpdateFloat != null) onUpdateFloat(from + (to - from) * e);
        return t >= 1f;
    }
}

/// <summary>A sequence: appended delays, callbacks and tweens run one after another.</summary>
public class LTSeq
{
    float _total;
    public LTSeq append(float delay) { _total += delay; return this; }
    public LTSeq append(Action callback) => append(LeanTween.delayedCall(0f, callback));
    public LTSeq append(LTDescr tween)
    {
        tween.delay += _total;
        _total = tween.delay + tween.time;
        return this;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> _tweens = new List<LTDescr>();
    static LeanTweenRunner _runner;

    sealed class LeanTweenRunner : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in _tweens.ToList())
            {
                if (t.done) continue;
                if (t.hasTarget && t.target == null) { Remove(t); continue; }
                bool finished;
                try { finished = t.Advance(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception ex) { Debug.LogException(ex); Remove(t); continue; }
                if (!finished) continue;
                Remove(t);
                try { t.onComplete?.Invoke(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }

    static void Remove(LTDescr t) { t.done = true; _tweens.Remove(t); }

    static LTDescr Add(GameObject target, float time, Action onStart, Action<float> apply)
    {
        if (_runner == null)
        {
            var go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<LeanTweenRunner>();
        }
        var d = new LTDescr { target = target, hasTarget = !ReferenceEquals(target, null), time = time, onStart = onStart, apply = apply };
        _tweens.Add(d);
        return d;
    }

    static LTDescr Tween(GameObject target, float time, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
    {
        Vector3 a = default, b = default;
        return Add(target, time, () => { a = get(); b = end(a); }, e => set(a + (b - a) * e));
    }

    static LTDescr Fade(GameObject target, float time, Func<float> get, Action<float> set, float to)
    {
        float a = 0;
        return Add(target, time, () => a = get(), e => set(a + (to - a) * e));
    }

    /// <summary>
    /// The size argument is ignored in this stub and tweens go into a list that grows as needed,
    /// unlike LeanTween, where init sets how many tweens can run at once.
    /// </summary>
    public static void init(int maxSimultaneousTweens) { }
    public static bool isTweening(int uniqueId) => _tweens.Any(t => t.id == uniqueId && !t.done);
    public static void cancel(int uniqueId) { foreach (var t in _tweens.Where(t => t.id == uniqueId).ToList()) Remove(t); }
    public static void cancel(GameObject go) { foreach (var t in _tweens.Where(t => t.hasTarget && ReferenceEquals(t.target, go)).ToList()) Remove(t); }
    public static void cancelAll() { foreach (var t in _tweens.ToList()) Remove(t); }

    public static LTSeq sequence(bool initSequence = true) => new LTSeq();
    public static LTDescr delayedCall(float delayTime, Action callback) => Add(null, delayTime, null, null).setOnComplete(callback);
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) => Add(gameObject, delayTime, null, null).setOnComplete(callback);

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var d = Add(gameObject, time, null, null);
        d.from = from; d.to = to;
        return d;
    }
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) => value(gameObject, from, to, time).setOnUpdate(callOnUpdate);

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        Tween(gameObject, time, () => gameObject.transform.position, v => gameObject.transform.position = v, _ => to);
    public static LTDescr move(RectTransform rect, Vector3 to, float time) =>
        Tween(rect.gameObject, time, () => rect.localPosition, v => rect.localPosition = v, _ => to);
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) =>
        Tween(gameObject, time, () => gameObject.transform.localPosition, v => gameObject.transform.localPosition = v, a => new Vector3(to, a.y, a.z));
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) =>
        Tween(gameObject, time, () => gameObject.transform.localPosition, v => gameObject.transform.localPosition = v, a => new Vector3(a.x, to, a.z));
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Tween(gameObject, time, () => gameObject.transform.localScale, v => gameObject.transform.localScale = v, _ => to);
    public static LTDescr scale(RectTransform rect, Vector3 to, float time) => scale(rect.gameObject, to, time);
    public static LTDescr scaleY(GameObject gameObject, float to, float time) =>
        Tween(gameObject, time, () => gameObject.transform.localScale, v => gameObject.transform.localScale = v, a => new Vector3(a.x, to, a.z));

    public static LTDescr alphaCanvas(CanvasGroup group, float to, float time) =>
        Fade(group.gameObject, time, () => group.alpha, a => group.alpha = a, to);
    /// <summary>Fades the Graphic (Image, Text…) on the rect's object, else its SpriteRenderer.</summary>
    public static LTDescr alpha(RectTransform rect, float to, float time)
    {
        var go = rect.gameObject;
        return Fade(go, time, () => GetAlpha(go), a => SetAlpha(go, a), to);
    }
    static float GetAlpha(GameObject go) =>
        go.GetComponent<Graphic>() is Graphic g ? g.color.a : go.GetComponent<SpriteRenderer>() is SpriteRenderer s ? s.color.a : 1f;
    static void SetAlpha(GameObject go, float a)
    {
        if (go.GetComponent<Graphic>() is Graphic g) { var c = g.color; c.a = a; g.color = c; }
        else if (go.GetComponent<SpriteRenderer>() is SpriteRenderer s) { var c = s.color; c.a = a; s.color = c; }
    }
}

public static class LeanTweenExtensions
{
    public static LTDescr LeanScale(this Transform transform, Vector3 to, float time) => LeanTween.scale(transform.gameObject, to, time);
    public static LTDescr LeanScaleY(this Transform transform, float to, float time) => LeanTween.scaleY(transform.gameObject, to, time);
}
