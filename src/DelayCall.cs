using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls an action later: after one frame, or after some seconds of game time (such a call has an id
/// that cancels it). The calls run on a hidden object that lasts across scenes.
/// </summary>
public static class DelayCall
{
    private static MonoBehaviour s_Runner;
    private static int s_NextId;
    private static readonly Dictionary<int, Coroutine> s_Calls = new Dictionary<int, Coroutine>();

    private static MonoBehaviour Runner
    {
        get
        {
            if (s_Runner == null)
            {
                GameObject runner = new GameObject("DelayCall");
                UnityEngine.Object.DontDestroyOnLoad(runner);
                s_Runner = runner.AddComponent<DelayCallRunner>();
                s_Calls.Clear();
            }
            return s_Runner;
        }
    }

    public static void ByOneFrame(Action action)
    {
        Runner.StartCoroutine(Call(-1, null, action));
    }

    public static int BySeconds(float seconds, Action action)
    {
        int id = s_NextId++;
        s_Calls[id] = Runner.StartCoroutine(Call(id, new WaitForSeconds(seconds), action));
        return id;
    }

    public static void CancelWithID(int id)
    {
        Coroutine call;
        if (s_Calls.TryGetValue(id, out call))
        {
            s_Calls.Remove(id);
            if (s_Runner != null)
            {
                s_Runner.StopCoroutine(call);
            }
        }
    }

    private static IEnumerator Call(int id, object wait, Action action)
    {
        yield return wait;
        s_Calls.Remove(id);
        action();
    }

    /// <summary>
    /// The hidden object's component that runs the calls.
    /// </summary>
    private class DelayCallRunner : MonoBehaviour
    {
    }
}
