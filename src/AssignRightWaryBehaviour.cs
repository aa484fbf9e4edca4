/*
 * Passes each new value straight to the callback and ignores the old value, with no tween.
 */
using System;

using UnityEngine;

public class AssignRightWaryBehaviour : TweenBehaviour
{
	public override void DoAction(object oldValue, object newValue, Action<object> action)
	{
	    action(newValue);
	}
}
