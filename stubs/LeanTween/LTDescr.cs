// Stand-in for the LeanTween library (LTDescr, global namespace): one running tween as returned by the LeanTween.*
// calls. Its set* methods (ease, delay, start value, loops, time scale, callbacks) return the same tween for chaining;
// id/uniqueId identify it for LeanTween.cancel/isTweening. LeanTween's driver advances it every frame.
using System;
using UnityEngine;

public class LTDescr
{
    internal enum Kind
    {
        None,
        Value,
        ValueColor,
        Move,
        MoveRect,
        MoveLocal,
        MoveLocalPath,
        MoveLocalX,
        MoveLocalY,
        MoveLocalZ,
        Scale,
        ScaleX,
        ScaleY,
        Rotate,
        RotateLocal,
        RotateZ,
        Alpha,
        AlphaCanvas,
        Color,
    }

    internal enum Loop
    {
        Once,
        Clamp,
        PingPong,
    }

    private readonly int _id;

    internal Kind kind;
    internal GameObject target;
    internal Component component;
    internal float time;
    internal float delay;
    internal float passed;
    internal bool ignoreTimeScale;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Vector3 from;
    internal Vector3 to;
    internal Vector3[] path;
    internal Color fromColor;
    internal Color toColor;
    internal bool hasFrom;
    internal bool started;
    internal bool active = true;
    internal Loop loop = Loop.Once;
    internal int passesLeft = -1;
    internal bool backwards;

    /// <summary>Called when the tween completes (also settable with setOnComplete).</summary>
    public Action onComplete;
    internal Action<object> onCompleteObject;
    internal object onCompleteParam;
    internal Action<float> onUpdateFloat;

    internal LTDescr(int id)
    {
        _id = id;
    }

    /// <summary>Identifies the tween for LeanTween.cancel and LeanTween.isTweening.</summary>
    public int id
    {
        get { return _id; }
    }

    /// <summary>Identifies the tween for LeanTween.cancel and LeanTween.isTweening (same as id).</summary>
    public int uniqueId
    {
        get { return _id; }
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    /// <summary>Waits this many seconds before starting (the start value is taken when it starts).</summary>
    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    /// <summary>Starts from this value instead of the target's current one.</summary>
    public LTDescr setFrom(float from)
    {
        this.from = new Vector3(from, from, from);
        hasFrom = true;
        return this;
    }

    /// <summary>Runs on unscaled time, so it goes on while Time.timeScale is 0.</summary>
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        ignoreTimeScale = useUnScaledTime;
        return this;
    }

    /// <summary>Plays forth and back; each direction is one pass. Without setRepeat it never ends.</summary>
    public LTDescr setLoopPingPong()
    {
        loop = Loop.PingPong;
        return this;
    }

    /// <summary>Number of passes before the tween completes (a ping-pong there and back is 2).</summary>
    public LTDescr setRepeat(int repeat)
    {
        passesLeft = repeat;
        if (loop == Loop.Once)
        {
            loop = Loop.Clamp;
        }
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete)
    {
        onCompleteObject = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam)
    {
        onCompleteObject = onComplete;
        this.onCompleteParam = onCompleteParam;
        return this;
    }

    /// <summary>Called every frame with the current value (value/single-axis/alpha tweens) or the eased progress
    /// 0..1 (vector tweens).</summary>
    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    /// <summary>Stops the tween where it is, without its callbacks, and clears its settings.</summary>
    public LTDescr reset()
    {
        LeanTween.Remove(this);
        onComplete = null;
        onCompleteObject = null;
        onCompleteParam = null;
        onUpdateFloat = null;
        ease = LeanTweenType.linear;
        delay = 0f;
        passed = 0f;
        loop = Loop.Once;
        passesLeft = -1;
        backwards = false;
        hasFrom = false;
        ignoreTimeScale = false;
        return this;
    }

    public override string ToString()
    {
        return "LTDescr " + _id + " " + kind + " " + (target != null ? target.name : "") + " " + passed + "/" + time;
    }
}
