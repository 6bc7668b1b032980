// Stand-in for Unity's coroutines and yield instructions (Unity engine), written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public class YieldInstruction { }

  /// <summary>A running coroutine, stepped once a frame by the engine loop.</summary>
  public sealed class Coroutine : YieldInstruction
  {
    internal readonly MonoBehaviour m_Owner;
    internal readonly IEnumerator m_Routine;
    object m_Waiting;
    float m_WaitUntil;
    internal bool m_Done;
    /// <summary>When it last ran: frame * 2, plus 1 at the end of the frame.</summary>
    internal int m_LastStep;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Routine = routine; }

    internal void Stop()
    {
      m_Done = true;
      m_Owner.m_Coroutines.Remove(this);
    }

    /// <summary>Whether what the coroutine last yielded still holds it back.</summary>
    internal bool IsWaiting(bool endOfFrame)
    {
      switch (m_Waiting)
      {
        case null: return endOfFrame;
        case WaitForEndOfFrame _: return !endOfFrame;
        case WaitForSeconds _: return endOfFrame || Time.time < m_WaitUntil;
        case Coroutine c: return endOfFrame || !c.m_Done;
        case CustomYieldInstruction y: return endOfFrame || y.keepWaiting;
        case AsyncOperation op: return endOfFrame || !op.isDone;
        default: return endOfFrame;
      }
    }

    /// <summary>Runs the coroutine to its next yield; an exception is logged and ends it.</summary>
    internal void Step()
    {
      if (m_Done) return;
      m_LastStep = Time.frameCount * 2 + (EngineLoop.s_EndOfFrame ? 1 : 0);
      bool more;
      try { more = m_Routine.MoveNext(); }
      catch (Exception e)
      {
        Stop();
        Debug.LogException(e, m_Owner);
        return;
      }
      if (!more) { Stop(); return; }
      object y = m_Routine.Current;
      if (y is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
      else if (y is IEnumerator nested && !(y is CustomYieldInstruction)) y = m_Owner.StartCoroutine(nested);
      m_Waiting = y;
    }
  }

  public sealed class WaitForSeconds : YieldInstruction
  {
    internal readonly float m_Seconds;
    public WaitForSeconds(float seconds) { m_Seconds = seconds; }
  }

  public sealed class WaitForEndOfFrame : YieldInstruction { }
  /// <summary>
  /// IsWaiting has no case for it, so a coroutine yielding it resumes at the next frame's coroutine
  /// step, as after yield null; Unity resumes it after the next FixedUpdate.
  /// </summary>
  public sealed class WaitForFixedUpdate : YieldInstruction { }

  public abstract class CustomYieldInstruction : IEnumerator
  {
    public abstract bool keepWaiting { get; }
    public object Current { get { return null; } }
    public bool MoveNext() { return keepWaiting; }
    public void Reset() { }
  }

  public sealed class WaitForSecondsRealtime : CustomYieldInstruction
  {
    readonly float m_End;
    public WaitForSecondsRealtime(float time) { m_End = Time.realtimeSinceStartup + time; }
    public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_End; } }
  }

  public sealed class WaitUntil : CustomYieldInstruction
  {
    readonly Func<bool> m_Predicate;
    public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
    public override bool keepWaiting { get { return !m_Predicate(); } }
  }

  public sealed class WaitWhile : CustomYieldInstruction
  {
    readonly Func<bool> m_Predicate;
    public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
    public override bool keepWaiting { get { return m_Predicate(); } }
  }

  public partial class AsyncOperation : YieldInstruction
  {
    bool m_IsDone;
    public bool isDone { get { return m_IsDone; } }
    /// <summary>
    /// Jumps straight from 0 to 1 here, while Unity reports the operation's progress in between.
    /// </summary>
    public float progress { get { return m_IsDone ? 1f : 0f; } }
    public bool allowSceneActivation { get; set; } = true;
    public int priority { get; set; }
    /// <summary>
    /// A handler added after Complete has run is never called here; Unity calls a handler
    /// registered after the operation has completed at once.
    /// </summary>
    public event Action<AsyncOperation> completed;
    internal void Complete()
    {
      if (m_IsDone) return;
      m_IsDone = true;
      completed?.Invoke(this);
    }
  }
}
