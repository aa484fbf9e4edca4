using System;

namespace Battle
{
    /// <summary>Calls a callback when it is set (a null callback is skipped).</summary>
    public static class ActionUtils
    {
        public static void Exec(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static void Exec<T>(this Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }

        public static void Exec<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null)
            {
                action(arg1, arg2);
            }
        }

        public static void Exec<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            if (action != null)
            {
                action(arg1, arg2, arg3);
            }
        }

        /// <summary>The function's value, or the type's default when there is no function.</summary>
        public static T Exec<T>(this Func<T> func)
        {
            return func != null ? func() : default(T);
        }
    }
}
