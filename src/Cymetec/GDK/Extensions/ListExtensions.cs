/*
 * Shuffles a list in place by Fisher–Yates using Unity's Random, returning the same list, or null
 * for null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec.GDK.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Shuffles the list.
        /// </summary>
        public static List<T> Shuffle<T>(this List<T> list)
        {
            if (list == null)
                return null;

            int n = list.Count;
            while (n > 1)
            {
                n--;
                // Int Range excludes its upper bound, so n + 1 lets k equal n.
                int k = Random.Range(0, n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }

            return list;
        }


    }
}
