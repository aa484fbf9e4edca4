using System;

/// <summary>
/// Marks a view-model property whose value is worked out from other properties (a percentage
/// from Exp and NextExp, say). It holds no value of its own: the setters of the properties it
/// derives from notify it.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class DerivePropertyAttribute : Attribute
{
}
