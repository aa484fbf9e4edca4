// Stand-in for the LeanTween library (LeanTween, global namespace): starts tweens that move, scale, rotate, fade or
// recolour an object, or just run a value, over time with an easing curve, and call onUpdate each frame and
// onComplete at the end. A hidden GameObject ("~LeanTween", DontDestroyOnLoad) created on first use advances every
// tween in its Update by Time.deltaTime (Time.unscaledDeltaTime for setIgnoreTimeScale). The start value is taken
// when a tween starts (after its delay) unless setFrom gave one. A tween whose target was destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();
    private static int _nextId = 1;
    private static LeanTweenDriver _driver;

    // ---- value ----

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.Value, gameObject, null, time);
        d.from = new Vector3(from, 0f, 0f);
        d.to = new Vector3(to, 0f, 0f);
        d.hasFrom = true;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.ValueColor, gameObject, null, time);
        d.fromColor = from;
        d.toColor = to;
        d.hasFrom = true;
        return d;
    }

    // ---- move ----

    /// <summary>Moves the world position to to.</summary>
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(LTDescr.Kind.Move, gameObject, null, to, time);
    }

    /// <summary>Moves the anchored position of a RectTransform to to.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Vector(LTDescr.Kind.MoveRect, rectTrans != null ? rectTrans.gameObject : null, rectTrans, to, time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(LTDescr.Kind.MoveLocal, gameObject, null, to, time);
    }

    /// <summary>Moves the local position along a path of cubic Bezier segments: points (start, control, control, end),
    /// then (control, control, end) for each further segment.</summary>
    public static LTDescr moveLocal(GameObject gameObject, Vector3[] path, float time)
    {
        LTDescr d = Vector(LTDescr.Kind.MoveLocalPath, gameObject, null, path[path.Length - 1], time);
        d.path = path;
        return d;
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return Single(LTDescr.Kind.MoveLocalX, gameObject, null, to, time);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Single(LTDescr.Kind.MoveLocalY, gameObject, null, to, time);
    }

    public static LTDescr moveLocalZ(GameObject gameObject, float to, float time)
    {
        return Single(LTDescr.Kind.MoveLocalZ, gameObject, null, to, time);
    }

    // ---- scale ----

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(LTDescr.Kind.Scale, gameObject, null, to, time);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return Vector(LTDescr.Kind.Scale, rectTrans != null ? rectTrans.gameObject : null, rectTrans, to, time);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        return Single(LTDescr.Kind.ScaleX, gameObject, null, to, time);
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        return Single(LTDescr.Kind.ScaleY, gameObject, null, to, time);
    }

    // ---- rotate (Euler angles, each axis tweened on its own, so -3600 turns ten times) ----

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(LTDescr.Kind.Rotate, gameObject, null, to, time);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(LTDescr.Kind.RotateLocal, gameObject, null, to, time);
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        return Single(LTDescr.Kind.RotateZ, gameObject, null, to, time);
    }

    // ---- alpha / colour ----

    /// <summary>Fades the alpha of the UI graphic (Image, Text...) on the RectTransform's GameObject.</summary>
    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        return Single(LTDescr.Kind.Alpha, rectTransform != null ? rectTransform.gameObject : null, rectTransform, to, time);
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Single(LTDescr.Kind.AlphaCanvas, canvasGroup != null ? canvasGroup.gameObject : null, canvasGroup, to, time);
    }

    /// <summary>Changes the colour of the GameObject's renderer material, or of its UI graphic.</summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.Color, gameObject, null, time);
        d.toColor = to;
        return d;
    }

    // ---- delayed call ----

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return delayedCall(null, delayTime, callback);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        LTDescr d = Add(LTDescr.Kind.None, gameObject, null, delayTime);
        d.onComplete = callback;
        return d;
    }

    // ---- control ----

    /// <summary>Stops every tween of the GameObject, without their callbacks.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (ReferenceEquals(gameObject, null))
        {
            return;
        }
        foreach (LTDescr d in Snapshot())
        {
            if (ReferenceEquals(d.target, gameObject))
            {
                Remove(d);
            }
        }
    }

    /// <summary>Stops the tween with this id if it belongs to the GameObject.</summary>
    public static void cancel(GameObject gameObject, int uniqueId)
    {
        LTDescr d = Find(uniqueId);
        if (d != null && (ReferenceEquals(gameObject, null) || ReferenceEquals(d.target, gameObject)))
        {
            Remove(d);
        }
    }

    public static void cancel(int uniqueId)
    {
        LTDescr d = Find(uniqueId);
        if (d != null)
        {
            Remove(d);
        }
    }

    public static bool isTweening(GameObject gameObject)
    {
        if (ReferenceEquals(gameObject, null))
        {
            return false;
        }
        foreach (LTDescr d in Snapshot())
        {
            if (d.active && ReferenceEquals(d.target, gameObject))
            {
                return true;
            }
        }
        return false;
    }

    public static bool isTweening(int uniqueId)
    {
        return Find(uniqueId) != null;
    }

    // ---- engine ----

    /// <summary>The running tweens (tweens may be started from another thread, so the list is locked).</summary>
    private static LTDescr[] Snapshot()
    {
        lock (Tweens)
        {
            return Tweens.Count == 0 ? Array.Empty<LTDescr>() : Tweens.ToArray();
        }
    }

    private static LTDescr Vector(LTDescr.Kind kind, GameObject gameObject, Component component, Vector3 to, float time)
    {
        LTDescr d = Add(kind, gameObject, component, time);
        d.to = to;
        return d;
    }

    private static LTDescr Single(LTDescr.Kind kind, GameObject gameObject, Component component, float to, float time)
    {
        LTDescr d = Add(kind, gameObject, component, time);
        d.to = new Vector3(to, to, to);
        return d;
    }

    private static LTDescr Add(LTDescr.Kind kind, GameObject gameObject, Component component, float time)
    {
        EnsureDriver();
        LTDescr d = new LTDescr(_nextId++);
        d.kind = kind;
        d.target = gameObject;
        d.component = component;
        d.time = time < 0f ? 0f : time;
        lock (Tweens)
        {
            Tweens.Add(d);
        }
        return d;
    }

    private static LTDescr Find(int uniqueId)
    {
        foreach (LTDescr d in Snapshot())
        {
            if (d.active && d.id == uniqueId)
            {
                return d;
            }
        }
        return null;
    }

    internal static void Remove(LTDescr d)
    {
        d.active = false;
        lock (Tweens)
        {
            Tweens.Remove(d);
        }
    }

    private static void EnsureDriver()
    {
        if (_driver != null)
        {
            return;
        }
        if (!ReferenceEquals(_driver, null))
        {
            // The driver was destroyed, which only an engine reset does (it is DontDestroyOnLoad): its tweens go too.
            foreach (LTDescr old in Snapshot())
            {
                Remove(old);
            }
        }
        GameObject go = new GameObject("~LeanTween");
        UnityEngine.Object.DontDestroyOnLoad(go);
        _driver = go.AddComponent<LeanTweenDriver>();
    }

    /// <summary>Advances every tween by one frame (called by the driver's Update).</summary>
    internal static void Update()
    {
        foreach (LTDescr d in Snapshot())
        {
            if (!d.active)
            {
                continue;
            }
            try
            {
                Step(d, d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            catch (Exception e)
            {
                Remove(d);
                Debug.LogException(e);
            }
        }
    }

    private static bool TargetLost(LTDescr d)
    {
        // A destroyed engine object compares equal to null while the reference is still held.
        if (!ReferenceEquals(d.target, null) && d.target == null)
        {
            return true;
        }
        return !ReferenceEquals(d.component, null) && d.component == null;
    }

    private static void Step(LTDescr d, float dt)
    {
        if (TargetLost(d))
        {
            Remove(d);
            return;
        }
        if (!d.started)
        {
            if (d.delay > 0f)
            {
                d.delay -= dt;
                if (d.delay > 0f)
                {
                    return;
                }
                dt = -d.delay;
                d.delay = 0f;
            }
            Begin(d);
            d.started = true;
        }

        d.passed += dt;
        bool passDone = d.passed >= d.time;
        float ratio = d.time <= 0f ? 1f : Mathf.Clamp01(d.passed / d.time);
        Apply(d, d.backwards ? 1f - ratio : ratio);
        if (!d.active || !passDone)
        {
            return;
        }

        if (d.loop != LTDescr.Loop.Once)
        {
            if (d.passesLeft > 0)
            {
                d.passesLeft--;
            }
            if (d.passesLeft != 0)
            {
                // Next pass: a ping-pong turns round, a clamp loop starts again from the beginning.
                d.passed = d.time > 0f ? d.passed - d.time : 0f;
                if (d.passed > d.time) d.passed = 0f;
                if (d.loop == LTDescr.Loop.PingPong)
                {
                    d.backwards = !d.backwards;
                }
                return;
            }
        }
        Finish(d);
    }

    private static void Finish(LTDescr d)
    {
        Remove(d);
        if (d.onComplete != null)
        {
            d.onComplete();
        }
        if (d.onCompleteObject != null)
        {
            d.onCompleteObject(d.onCompleteParam);
        }
    }

    /// <summary>Takes the start value from the target, unless setFrom or the value call gave one.</summary>
    private static void Begin(LTDescr d)
    {
        Transform t = d.target != null ? d.target.transform : null;
        switch (d.kind)
        {
            case LTDescr.Kind.Color:
                d.fromColor = ReadColor(d.target);
                return;
        }
        if (d.hasFrom)
        {
            return;
        }
        switch (d.kind)
        {
            case LTDescr.Kind.Move: d.from = t.position; break;
            case LTDescr.Kind.MoveRect: d.from = ((RectTransform)d.component).anchoredPosition3D; break;
            case LTDescr.Kind.MoveLocal: d.from = t.localPosition; break;
            case LTDescr.Kind.MoveLocalX: d.from = Same(t.localPosition.x); break;
            case LTDescr.Kind.MoveLocalY: d.from = Same(t.localPosition.y); break;
            case LTDescr.Kind.MoveLocalZ: d.from = Same(t.localPosition.z); break;
            case LTDescr.Kind.Scale: d.from = t.localScale; break;
            case LTDescr.Kind.ScaleX: d.from = Same(t.localScale.x); break;
            case LTDescr.Kind.ScaleY: d.from = Same(t.localScale.y); break;
            case LTDescr.Kind.Rotate: d.from = t.eulerAngles; break;
            case LTDescr.Kind.RotateLocal: d.from = t.localEulerAngles; break;
            case LTDescr.Kind.RotateZ: d.from = Same(t.localEulerAngles.z); break;
            case LTDescr.Kind.Alpha: d.from = Same(ReadColor(d.target).a); break;
            case LTDescr.Kind.AlphaCanvas: d.from = Same(((CanvasGroup)d.component).alpha); break;
        }
    }

    /// <summary>
    /// In this stub, segments share their end points, so the path steps by three points, and each
    /// segment takes an equal share of the time; LeanTween reads a Bezier path in groups of four
    /// points per segment.
    /// </summary>
    private static Vector3 Bezier(Vector3[] p, float t)
    {
        int segments = Math.Max(1, (p.Length - 1) / 3);
        float s = Mathf.Clamp01(t) * segments;
        int i = Math.Min((int)s, segments - 1);
        float u = s - i, w = 1f - u;
        int k = i * 3;
        if (k + 3 >= p.Length) return p[p.Length - 1];
        return p[k] * (w * w * w) + p[k + 1] * (3f * w * w * u) + p[k + 2] * (3f * w * u * u) + p[k + 3] * (u * u * u);
    }

    private static Vector3 Same(float v)
    {
        return new Vector3(v, v, v);
    }

    /// <summary>Sets the value for progress t (0..1 along the current pass direction) on the target.</summary>
    private static void Apply(LTDescr d, float t)
    {
        float e = Ease(d.ease, t);
        bool shake = d.ease == LeanTweenType.punch || d.ease == LeanTweenType.easeShake;
        // A punch or shake treats "to" as an amplitude around the start value and ends at the start value.
        Vector3 v = shake ? d.from + d.to * e : d.from + (d.to - d.from) * e;
        Transform tr = d.target != null ? d.target.transform : null;
        float reported = v.x;
        switch (d.kind)
        {
            case LTDescr.Kind.None:
                reported = e;
                break;
            case LTDescr.Kind.Value:
                break;
            case LTDescr.Kind.ValueColor:
                reported = e;
                break;
            case LTDescr.Kind.Move: tr.position = v; reported = e; break;
            case LTDescr.Kind.MoveRect: ((RectTransform)d.component).anchoredPosition3D = v; reported = e; break;
            case LTDescr.Kind.MoveLocal: tr.localPosition = v; reported = e; break;
            case LTDescr.Kind.MoveLocalPath: tr.localPosition = Bezier(d.path, e); reported = e; break;
            case LTDescr.Kind.MoveLocalX: { Vector3 p = tr.localPosition; p.x = v.x; tr.localPosition = p; break; }
            case LTDescr.Kind.MoveLocalY: { Vector3 p = tr.localPosition; p.y = v.x; tr.localPosition = p; break; }
            case LTDescr.Kind.MoveLocalZ: { Vector3 p = tr.localPosition; p.z = v.x; tr.localPosition = p; break; }
            case LTDescr.Kind.Scale: tr.localScale = v; reported = e; break;
            case LTDescr.Kind.ScaleX: { Vector3 s = tr.localScale; s.x = v.x; tr.localScale = s; break; }
            case LTDescr.Kind.ScaleY: { Vector3 s = tr.localScale; s.y = v.x; tr.localScale = s; break; }
            case LTDescr.Kind.Rotate: tr.eulerAngles = v; reported = e; break;
            case LTDescr.Kind.RotateLocal: tr.localEulerAngles = v; reported = e; break;
            case LTDescr.Kind.RotateZ: { Vector3 r = tr.localEulerAngles; r.z = v.x; tr.localEulerAngles = r; break; }
            case LTDescr.Kind.Alpha: WriteAlpha(d.target, v.x); break;
            case LTDescr.Kind.AlphaCanvas: ((CanvasGroup)d.component).alpha = v.x; break;
            case LTDescr.Kind.Color:
                WriteColor(d.target, Color.LerpUnclamped(d.fromColor, d.toColor, e));
                reported = e;
                break;
        }
        if (d.onUpdateFloat != null)
        {
            d.onUpdateFloat(reported);
        }
    }

    private static Color ReadColor(GameObject go)
    {
        if (go == null)
        {
            return Color.white;
        }
        Graphic graphic = go.GetComponent<Graphic>();
        if (graphic != null)
        {
            return graphic.color;
        }
        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer != null && renderer.material != null)
        {
            return renderer.material.color;
        }
        return Color.white;
    }

    private static void WriteColor(GameObject go, Color c)
    {
        Graphic graphic = go.GetComponent<Graphic>();
        if (graphic != null)
        {
            graphic.color = c;
            return;
        }
        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer != null && renderer.material != null)
        {
            renderer.material.color = c;
        }
    }

    private static void WriteAlpha(GameObject go, float a)
    {
        foreach (Graphic graphic in go.GetComponents<Graphic>())
        {
            Color c = graphic.color;
            c.a = a;
            graphic.color = c;
        }
    }

    /// <summary>The easing curve: 0 at t=0, 1 at t=1 (back/elastic overshoot on the way; punch/shake return to 0).</summary>
    public static float Ease(LeanTweenType type, float t)
    {
        const float c1 = 1.70158f;
        const float c2 = c1 * 1.525f;
        const float c3 = c1 + 1f;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            case LeanTweenType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInCirc: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
            case LeanTweenType.easeOutCirc: return Mathf.Sqrt(Mathf.Max(0f, 1f - (t - 1f) * (t - 1f)));
            case LeanTweenType.easeInBack: return c3 * t * t * t - c1 * t * t;
            case LeanTweenType.easeOutBack: return 1f + c3 * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
            case LeanTweenType.easeInOutBack:
                return t < 0.5f
                    ? Mathf.Pow(2f * t, 2f) * ((c2 + 1f) * 2f * t - c2) / 2f
                    : (Mathf.Pow(2f * t - 2f, 2f) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
            case LeanTweenType.easeInElastic:
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                return -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * (2f * Mathf.PI / 3f));
            // LeanTween's punch easing follows its own animation curve; this stub uses a sine that
            // makes three half-swings and shrinks linearly, so it ends at 0 and the tween ends at
            // its start value.
            case LeanTweenType.punch:
                // Out to the amplitude, then a damped swing back to rest.
                return t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 3f) * (1f - t);
            // LeanTween's shake easing also follows its own animation curve; here it is a sine
            // with eight half-swings that shrinks linearly to 0.
            case LeanTweenType.easeShake:
                return t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 8f) * (1f - t);
            // Any easing type not listed falls back to linear in this stub, whereas LeanTween
            // gives each of its types, such as bounce or spring, its own curve.
            default:
                return t;
        }
    }
}

/// <summary>The hidden component whose Update advances LeanTween's tweens once a frame.</summary>
internal sealed class LeanTweenDriver : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Update();
    }
}
