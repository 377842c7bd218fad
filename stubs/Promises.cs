// Stand-in for the promise library the ad code uses: promises that run their actions once
// resolved, and a promise resolved on the first frame a condition holds.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Promises
{
    public interface IPromise
    {
        IPromise ThenDo(Action action);
    }

    public class Promise : IPromise
    {
        readonly List<Action> actions = new List<Action>();
        bool resolved;

        public static IPromise Resolved(object value)
        {
            var p = new Promise();
            p.Resolve();
            return p;
        }

        public void Resolve()
        {
            resolved = true;
            foreach (Action a in actions.ToArray())
            {
                a();
            }
            actions.Clear();
        }

        public IPromise ThenDo(Action action)
        {
            if (resolved)
            {
                action();
            }
            else
            {
                actions.Add(action);
            }
            return this;
        }
    }

    public static class CoroutineExtensions
    {
        class Runner : MonoBehaviour
        {
        }

        static Runner runner;

        public static IPromise WaitUntil(Func<bool> condition)
        {
            var promise = new Promise();
            if (!runner)
            {
                runner = new GameObject("Promise runner").AddComponent<Runner>();
                UnityEngine.Object.DontDestroyOnLoad(runner);
            }
            runner.StartCoroutine(Wait(condition, promise));
            return promise;
        }

        static IEnumerator Wait(Func<bool> condition, Promise promise)
        {
            while (!condition())
            {
                yield return null;
            }
            promise.Resolve();
        }
    }
}
