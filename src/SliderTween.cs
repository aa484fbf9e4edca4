/*
 * Tweens a slider value from old to new over 0.2 s and forwards each step to the callback. Any
 * tween already running on this GameObject is cancelled first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Foundation.Databinding.Components.SliderBinder))]
public class SliderTween : TweenBehaviour {
     Action<object> _actionCallback;

    const float TIME_TRANSITION = 0.2f;

    void Awake()
    {

    }

    public override void DoAction(object oldValue, object newValue, Action<object> actionCallback)
    {
        _actionCallback = actionCallback;
        LeanTween.cancel(this.gameObject);
        // Both values are unboxed as float, so the bound property must hold a float.
        LeanTween.value(gameObject, (float)oldValue, (float)newValue, TIME_TRANSITION).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float newVal) =>
        {
            if (_actionCallback != null)
            {
                _actionCallback(newVal);
            }
        }
        );
    }

    public void UpdateValue(float val)
    {
        if (_actionCallback != null)
        {
            _actionCallback(val);
        }
    }
}
