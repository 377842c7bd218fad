/*
 * Adds eager LINQ-style helpers under the System.Linq namespace, so they are available wherever
 * that namespace is imported. Each runs a callback on every element right away, optionally with
 * its index, and SelectEach builds on Each to collect results into a list. Shuffle returns a new,
 * randomly ordered list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace System.Linq
{
    public static class LinqExtensions
    {
        // Performs an action on each element of a sequence and then returns the sequence.
        public static IEnumerable<T> Each<T>(this IEnumerable<T> enumerable, Action<T, int> action)
        {
            // An array is used as it is; any other sequence is enumerated once into an array,
            // which is returned so chained calls do not re-run a lazy source.
            var enumerated = enumerable as T[] ?? enumerable.ToArray();

            for (int i = 0; i < enumerated.Length; i++)
            {
                action(enumerated[i], i);
            }

            return enumerated;
        }

        public static IEnumerable<T> Each<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            var enumerated = enumerable as T[] ?? enumerable.ToArray();

            foreach (var e in enumerated)
            {
                action(e);
            }

            return enumerated;
        }

        public static IEnumerable<TU> SelectEach<T, TU>(this IEnumerable<T> enumerable, Func<T, int, TU> func)
        {
            var list = new List<TU>();

            // Runs immediately, unlike Select, so any side effects of func happen during this
            // call.
            enumerable.Each((t, i) => list.Add(func(t, i)));

            return list;
        }

        public static IEnumerable<TU> SelectEach<T, TU>(this IEnumerable<T> enumerable, Func<T, TU> func)
        {
            return enumerable.SelectEach((t, i) => func(t));
        }

        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> enumerable)
        {
            var list = enumerable.ToList();
            var returnList = new List<T>();

            while (list.Count > 0)
            {
                // Integer Range excludes its upper bound, so the index is always valid. Removing
                // by value takes out the first equal item, which keeps the count of duplicates
                // right.
                var element = list[UnityEngine.Random.Range(0, list.Count)];
                list.Remove(element);
                returnList.Add(element);
            }

            return returnList;
        }
    }
}
