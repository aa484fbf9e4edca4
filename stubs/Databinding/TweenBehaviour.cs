// Stand-in for the Foundation.Databinding library (TweenBehaviour, global namespace): a component put beside a binder
// to animate a value change. The binder hands it the old and the new value and the action that shows a value; the
// tween calls the action with each intermediate value (or just the new one). BindingBase picks up the TweenBehaviour
// on its own GameObject as its tweenBehaviour.
using System;
using UnityEngine;

public abstract class TweenBehaviour : MonoBehaviour
{
    public abstract void DoAction(object oldValue, object newValue, Action<object> action);
}
