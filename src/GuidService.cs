/*
 * Returns a new random GUID in default hyphenated string form.
 */
using System;

public class GuidService
{
    public GuidService()
    {
    }

    public static string GetGUID ()
    {
        return Guid.NewGuid().ToString();
    }
}
