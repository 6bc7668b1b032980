// Stand-in for UnityEngine.MonoBehaviour (Unity engine), written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public partial class MonoBehaviour : Behaviour
  {
    internal bool m_Awoken;
    internal bool m_Started;
    internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
    internal readonly List<Invocation> m_Invocations = new List<Invocation>();

    public bool useGUILayout { get; set; }
    public static void print(object message) { Debug.Log(message); }

    #region Coroutines
    public Coroutine StartCoroutine(IEnumerator routine)
    {
      if (routine == null) throw new NullReferenceException("routine is null");
      if (!isActiveAndEnabled && gameObject != null && !gameObject.activeInHierarchy)
      {
        Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
        return null;
      }
      Coroutine c = new Coroutine(this, routine);
      m_Coroutines.Add(c);
      c.Step();
      return c;
    }
    public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
    public Coroutine StartCoroutine(string methodName, object value)
    {
      object result = EngineLoop.Messages.Call(this, methodName, value);
      Coroutine c = result is IEnumerator e ? StartCoroutine(e) : null;
      if (c != null) c.m_MethodName = methodName;
      return c;
    }
    public void StopCoroutine(IEnumerator routine)
    {
      foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_Routine == routine) c.Stop();
    }
    public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
    public void StopCoroutine(string methodName)
    {
      foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) c.Stop();
    }
    public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }
    #endregion

    #region Invoke
    public void Invoke(string methodName, float time) { m_Invocations.Add(new Invocation(methodName, Time.time + time, -1f)); }
    public void InvokeRepeating(string methodName, float time, float repeatRate) { m_Invocations.Add(new Invocation(methodName, Time.time + time, repeatRate)); }
    public void CancelInvoke() { m_Invocations.Clear(); }
    public void CancelInvoke(string methodName) { m_Invocations.RemoveAll(i => i.m_Method == methodName); }
    public bool IsInvoking() { return m_Invocations.Count > 0; }
    public bool IsInvoking(string methodName) { return m_Invocations.Any(i => i.m_Method == methodName); }

    internal class Invocation
    {
      public readonly string m_Method;
      public float m_Time;
      public readonly float m_Repeat;
      public Invocation(string method, float time, float repeat) { m_Method = method; m_Time = time; m_Repeat = repeat; }
    }
    #endregion
  }
}
