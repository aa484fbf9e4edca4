/*
 * Converts strings to numbers and enums, falling back to 0 or the given default on failure, and
 * rounds doubles.
 */
using System;

public class PrimitiveHelper
{
    public static int StringToInt(string data)
    {
        int tempInt = 0;
        // TryParse sets the out value to 0 on failure, so null or non-numeric text returns 0.
        int.TryParse(data, out tempInt);
        return tempInt;
    }

    public static long StringToLong(string data)
    {
        long tempInt = 0;
        long.TryParse(data, out tempInt);
        return tempInt;
    }

    public static T ToEnum<T>(string value, T defaultValue)
    {
        try
        {
            // Matching ignores case; a null or unknown name throws inside the try, so the default
            // is returned.
            return (T)Enum.Parse(typeof(T), value, true);
        }
        catch
        {
        }

        return defaultValue;
    }

    public static int RoundNumber(double value)
    {
        // Adds 0.5 and then truncates toward zero, so 2.5 gives 3 but -2.5 gives -2 and -2.7 gives
        // -2.
        return (int)(value + 0.5);
    }
}
