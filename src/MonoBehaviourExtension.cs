using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Delayed calls run as coroutines on the given behaviour, so they stop with it.
/// </summary>
public static class MonoBehaviourExtension
{
    public static Coroutine OnNextFrame(this MonoBehaviour mb, Action action)
    {
        return mb.StartCoroutine(NextFrame(action));
    }

    public static Coroutine ExecuteAfterTime(this MonoBehaviour mb, float seconds, Action action)
    {
        return mb.StartCoroutine(AfterTime(seconds, action));
    }

    private static IEnumerator NextFrame(Action action)
    {
        yield return null;
        action();
    }

    private static IEnumerator AfterTime(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
