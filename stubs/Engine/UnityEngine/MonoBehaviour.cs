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
    public void StopCoroutine(IEnumerator routine)
    {
      foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_Routine == routine) c.Stop();
    }
    public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
    public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }
    #endregion

  }
}
