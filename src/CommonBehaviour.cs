using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;

/// <summary>
/// Base of the game's view models (BaseContext and everything below it). It is the model a
/// BindingContext on the same GameObject shows: NotifyProperty tells the bound views that a
/// member changed. Values set with SetValueAndNotify are kept here by name, so a property can
/// store its value in the behaviour and read it back with GetValueAsString/Int/Long.
/// </summary>
public class CommonBehaviour : ObservableBehaviour
{
    private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

    /// <summary>
    /// Whether the view was filled from stored data; the base has none.
    /// </summary>
    public virtual bool FromData()
    {
        return false;
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Tells the bound views that memberName changed, reading its current value from this object
    /// (property, field or parameterless method of that name).
    /// </summary>
    public void NotifyProperty(string memberName)
    {
        object value;
        if (!BindingContext.TryGetValue(this, memberName, out value))
        {
            _values.TryGetValue(memberName, out value);
        }
        NotifyProperty(memberName, value);
    }

    /// <summary>
    /// Typed form of NotifyProperty(name, value): tells the bound views that memberName now holds
    /// value. Goes through the virtual NotifyProperty(string, object), so an override still runs.
    /// </summary>
    public void NotifyProperty<T>(string memberName, T value)
    {
        ((ObservableBehaviour)this).NotifyProperty(memberName, (object)value);
    }

    /// <summary>
    /// Name of the property or field an expression reads, e.g. "IsShow" for () => IsShow, so a
    /// setter can notify its own name without writing it as text.
    /// </summary>
    public string GetMemberName<T>(Expression<Func<T>> memberExpression)
    {
        Expression body = memberExpression.Body;
        UnaryExpression unary = body as UnaryExpression;
        if (unary != null)
        {
            body = unary.Operand;
        }
        MemberExpression member = body as MemberExpression;
        if (member == null)
        {
            throw new ArgumentException("The expression must read a property or field.", "memberExpression");
        }
        return member.Member.Name;
    }

    /// <summary>
    /// Keeps value under memberName and tells the bound views about it.
    /// </summary>
    public void SetValueAndNotify(string memberName, object value)
    {
        _values[memberName] = value;
        NotifyProperty(memberName, value);
    }

    /// <summary>
    /// The value kept under memberName as text; null when nothing was set.
    /// </summary>
    public string GetValueAsString(string memberName)
    {
        object value;
        if (_values.TryGetValue(memberName, out value) && value != null)
        {
            return value.ToString();
        }
        return null;
    }

    /// <summary>
    /// The value kept under memberName as an int; 0 when nothing was set.
    /// </summary>
    public int GetValueAsInt(string memberName)
    {
        object value;
        if (_values.TryGetValue(memberName, out value) && value != null)
        {
            return Convert.ToInt32(value);
        }
        return 0;
    }

    /// <summary>
    /// The value kept under memberName as a long; 0 when nothing was set.
    /// </summary>
    public long GetValueAsLong(string memberName)
    {
        object value;
        if (_values.TryGetValue(memberName, out value) && value != null)
        {
            return Convert.ToInt64(value);
        }
        return 0L;
    }
}
