/*
 * Animates numeric label changes. When both the old and new values look like numbers, the value is
 * tweened from old to new over 0.4 s and each step is passed to the callback. Any other value is
 * passed through at once. A decimal point in the new value selects float parsing, and otherwise
 * integers are parsed. A running tween on this GameObject is cancelled first, so a new numeric
 * value replaces the previous animation.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class LabelTween : TweenBehaviour
{
    Action<object> _actionCallback;

    const float TIME_TRANSITION = 0.4f;

    void Awake()
    {

    }

	public override void DoAction(object oldValue, object newValue, Action<object> actionCallback)
	{
		_actionCallback = actionCallback;

		if (newValue != null)
		{
			// check is Number
			string strVal = newValue.ToString();
			// The pattern accepts only digits and dots, so a value with a minus sign bypasses the
			// tween.
			if (Regex.IsMatch(strVal, @"^[\p{N}\.]+$"))
			{
				LeanTween.cancel(this.gameObject);

				if (Regex.IsMatch(strVal, @"\."))
				{
					// Example: old 10 and new 12.5 tween from 10 to 12.5, while an old value of
					// "abc" sets 12.5 immediately.
					if (Regex.IsMatch(oldValue.ToString(), @"^-?\d+(\.\d+)?$"))
					{
						float oldVal = float.Parse(oldValue.ToString());
						float newVal = float.Parse(newValue.ToString());
						LeanTween.value(gameObject, oldVal, newVal, TIME_TRANSITION).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) =>
						{
							if (_actionCallback != null)
							{
								_actionCallback(val);
							}
						});
					}
					else
					{
						UpdateValueObj(newValue);
					}
				}
				else if (Regex.IsMatch(oldValue.ToString(), @"^[\p{N}]+$"))
				{
					int oldVal = int.Parse(oldValue.ToString());
					int newVal = int.Parse(newValue.ToString());
					// The callback receives float steps even for integer values, for example 3.0
					// rising to 7.0.
					LeanTween.value(gameObject, (float)oldVal, (float)newVal, TIME_TRANSITION).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) =>
					{
						if (_actionCallback != null)
						{
							_actionCallback(val);
						}
					});
				}
				else
				{
					UpdateValueObj(newValue);
				}
			}
			else
			{
				UpdateValueObj(newValue);
			}
		}
		else
		{
			UpdateValueObj(newValue);
		}
	}

    public void UpdateValueObj(object val)
    {
        if (_actionCallback != null)
        {
            _actionCallback(val);
        }
    }

    public void UpdateValueFloat(float val)
    {
        if (_actionCallback != null)
        {
            _actionCallback(val);
        }
    }

    public void UpdateValueLong(long val)
    {
        if (_actionCallback != null)
        {
            _actionCallback(val);
        }
    }
    public void UpdateValueInt(int val)
    {
        if (_actionCallback != null)
        {
            _actionCallback(val);
        }
    }
}
