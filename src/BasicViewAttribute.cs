/*
 * Data-free marker attribute for classes, also inherited by derived classes.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class BasicViewAttribute : Attribute
{
    public BasicViewAttribute()
    {
    }

}
