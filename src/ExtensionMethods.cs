/*
 * Makes copies of a component in place, reusing the original as the first element of the result.
 */
using UnityEngine.Events;
using UnityEngine;
using System;

public static class ExtensionMethods
{
    /// <summary>
    /// Slot 0 always holds the prefab, so length must be at least 1; e.g. 3 yields the prefab plus
    /// two copies, each then passed with its index to initDelegate.
    /// </summary>
    public static T[] Clone<T>(this T prefab, int length, Action<T, int> initDelegate = null) where T : Component
    {
        var result = new T[length];
        result[0] = prefab;
        for (int i = 1; i < length; i++)
            result[i] = MonoBehaviour.Instantiate(prefab, prefab.transform.parent);

        if (initDelegate != null)
            for (int i = 0; i < length; i++)
                initDelegate(result[i], i);
        return result;
    }
}
