using System;
using System.Collections.Generic;

public static class CommonUtil
{
    /// <summary>Calls the action for each element; a null list or action does nothing.</summary>
    public static void ForEach<T>(IEnumerable<T> items, Action<T> action)
    {
        if (items == null || action == null)
        {
            return;
        }
        foreach (T item in items)
        {
            action(item);
        }
    }
}
