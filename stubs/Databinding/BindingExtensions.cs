// Stand-in for the Foundation.Databinding library (Foundation.Databinding.BindingExtensions): reflection helpers the
// model binders use on a model's member: the type a value written to it must have, and writing it (set a field or
// property, or call a method with the value as its argument).
using System;
using System.Reflection;

namespace Foundation.Databinding
{
    public static class BindingExtensions
    {
        /// <summary>Field or property type; for a method, the type of its first parameter (null when it has none).</summary>
        public static Type GetParamaterType(this MemberInfo member)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
            {
                return field.FieldType;
            }
            PropertyInfo property = member as PropertyInfo;
            if (property != null)
            {
                return property.PropertyType;
            }
            MethodInfo method = member as MethodInfo;
            if (method != null)
            {
                ParameterInfo[] parameters = method.GetParameters();
                return parameters.Length == 0 ? null : parameters[0].ParameterType;
            }
            return null;
        }

        /// <summary>Sets a field or property of instance to value, or calls a method with value (or with no
        /// argument when it takes none).</summary>
        public static void SetMemberValue(this MemberInfo member, object instance, object value)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
            {
                field.SetValue(field.IsStatic ? null : instance, value);
                return;
            }
            PropertyInfo property = member as PropertyInfo;
            if (property != null)
            {
                MethodInfo setter = property.GetSetMethod(true);
                if (setter != null)
                {
                    setter.Invoke(setter.IsStatic ? null : instance, new[] { value });
                }
                return;
            }
            MethodInfo method = member as MethodInfo;
            if (method != null)
            {
                object target = method.IsStatic ? null : instance;
                if (method.GetParameters().Length == 0)
                {
                    method.Invoke(target, null);
                }
                else
                {
                    method.Invoke(target, new[] { value });
                }
            }
        }
    }
}
