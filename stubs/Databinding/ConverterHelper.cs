// Stand-in for the Foundation.Databinding library (Foundation.Databinding.ConverterHelper): converts a bound value to
// the type of the member it is written to (numbers between numeric types, strings to numbers/bools/enums, anything
// to string), so a value from a view reaches a typed model member.
using System;
using System.Globalization;

namespace Foundation.Databinding
{
    public static class ConverterHelper
    {
        public static object ConvertTo(Type type, object value)
        {
            if (type == null || type == typeof(void))
            {
                return value;
            }
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (target.IsEnum)
            {
                string text = value as string;
                if (text != null)
                {
                    return Enum.Parse(target, text, true);
                }
                return Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            return value;
        }
    }
}
