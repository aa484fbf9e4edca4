using System;
using System.Collections.Generic;

namespace Battle
{
    /// <summary>List helpers: a random element (default of T for an empty list), an in-place shuffle, emptiness.</summary>
    public static class ListUltis
    {
        private static readonly Random SharedRandom = new Random();

        public static T RandomElement<T>(this List<T> list, Random random = null)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            Random rnd = random ?? SharedRandom;
            return list[rnd.Next(list.Count)];
        }

        /// <summary>Fisher-Yates shuffle in place; returns the same list.</summary>
        public static List<T> Shuffle<T>(this List<T> list, Random random = null)
        {
            if (list == null)
            {
                return list;
            }
            Random rnd = random ?? SharedRandom;
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = rnd.Next(i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
            return list;
        }

        /// <summary>Each element converted; an empty list for a null one.</summary>
        public static List<TOut> ConvertList<TIn, TOut>(this List<TIn> list, Func<TIn, TOut> convert)
        {
            return list == null ? new List<TOut>() : list.ConvertAll(i => convert(i));
        }

        public static bool IsEmpty<T>(List<T> list)
        {
            return list == null || list.Count == 0;
        }
    }
}
