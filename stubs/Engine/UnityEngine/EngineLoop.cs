// The engine stand-in's player loop: what Unity does each frame for the scripts (Awake/OnEnable/Start,
// Update, coroutines, LateUpdate, end of frame, Destroy). The Player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public static class EngineLoop
  {
    static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
    internal static bool s_EndOfFrame;
    static readonly List<Action> s_NextFrame = new List<Action>();

    /// <summary>Work an AsyncOperation does at the start of the next frame (scene loads and unloads).</summary>
    internal static void AtNextFrame(Action work) { s_NextFrame.Add(work); }
    static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();

    /// <summary>Runs <paramref name="count"/> frames.</summary>
    public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

    /// <summary>One frame: Start for new scripts, Update, coroutines, LateUpdate, end of frame, Destroy.</summary>
    public static void RunFrame()
    {
      Time.Advance();
      Input.BeginFrame();
      Action[] due = s_NextFrame.ToArray();
      s_NextFrame.Clear();
      foreach (Action work in due) work();
      MonoBehaviour[] live = s_Behaviours.ToArray();
      foreach (MonoBehaviour mb in live)
        if (mb != null && mb.isActiveAndEnabled && !mb.m_Started) CallStart(mb);
      foreach (MonoBehaviour mb in live)
        if (mb != null && mb.isActiveAndEnabled && mb.m_Started) Messages.Invoke(mb, "Update", null, false);
      StepCoroutines(live, false);
      ComponentTicker.Tick();
      foreach (MonoBehaviour mb in live)
        if (mb != null && mb.isActiveAndEnabled && mb.m_Started) Messages.Invoke(mb, "LateUpdate", null, false);
      s_EndOfFrame = true;
      StepCoroutines(s_Behaviours.ToArray(), true);
      s_EndOfFrame = false;
      // Objects queued through ScheduleDestroy go only here, after the end-of-frame coroutines, so
      // those coroutines still see objects destroyed this frame; Unity destroys them after the
      // update loop, before rendering and so before WaitForEndOfFrame resumes.
      DestroyDue();
    }

    /// <summary>Sends an application message (OnApplicationPause, OnApplicationQuit...) to every live script, as Unity does.</summary>
    public static void SendToAll(string message, object value = null)
    {
      foreach (MonoBehaviour mb in s_Behaviours.ToArray())
        if (mb != null && mb.isActiveAndEnabled) Messages.Invoke(mb, message, value, value != null);
    }

    /// <summary>Destroys every object, forgets all scripts and restarts the clocks (tests start from an empty world).</summary>
    public static void Reset()
    {
      // Twice: a script's OnDestroy may make a singleton's object anew (FlowManager.Instance), which goes too.
      for (int pass = 0; pass < 2; pass++)
        foreach (GameObject go in GameObject.AllObjects.ToArray()) if (go != null && go.transform.parent == null) go.DestroyNow();
      s_DestroyQueue.Clear();
      s_NextFrame.Clear();
      s_Behaviours.Clear();
      SceneManagement.SceneManager.ResetScenes();
      Time.Reset();
    }

    static void CallStart(MonoBehaviour mb)
    {
      mb.m_Started = true;
      object r = Messages.Call(mb, "Start", null);
      if (r is IEnumerator e && mb != null && mb.isActiveAndEnabled) mb.StartCoroutine(e);
    }

    static void StepCoroutines(MonoBehaviour[] live, bool endOfFrame)
    {
      foreach (MonoBehaviour mb in live)
      {
        if (mb == null || !mb.gameObject.activeInHierarchy) continue;
        foreach (Coroutine c in mb.m_Coroutines.ToArray())
          if (!c.m_Done && c.m_LastStep < Time.frameCount * 2 + (endOfFrame ? 1 : 0) && !c.IsWaiting(endOfFrame)) c.Step();
      }
    }

    internal static void ScheduleDestroy(Object obj, float time) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, time)); }

    static void DestroyDue()
    {
      foreach (var entry in s_DestroyQueue.ToArray())
      {
        if (entry.Value > Time.time) continue;
        s_DestroyQueue.Remove(entry);
        if (entry.Key != null) entry.Key.DestroyNow();
      }
    }

    #region Lifecycle messages
    internal static void Register(MonoBehaviour mb) { s_Behaviours.Add(mb); }

    internal static void ComponentAdded(Component c)
    {
      if (!(c is MonoBehaviour mb)) return;
      s_Behaviours.Add(mb);
      if (mb.gameObject.activeInHierarchy) Wake(mb);
    }

    static void Wake(MonoBehaviour mb)
    {
      if (!mb.m_Awoken)
      {
        mb.m_Awoken = true;
        Messages.Invoke(mb, "Awake", null, false);
      }
      if (mb != null && mb.enabled && mb.gameObject.activeInHierarchy) Messages.Invoke(mb, "OnEnable", null, false);
    }

    internal static void ActiveChanged(GameObject go, bool isActive)
    {
      foreach (Component c in go.m_Components.ToArray())
      {
        if (!(c is MonoBehaviour mb) || mb == null) continue;
        if (isActive) Wake(mb);
        else
        {
          if (mb.enabled && mb.m_Awoken) Messages.Invoke(mb, "OnDisable", null, false);
          mb.StopAllCoroutines();
        }
      }
      foreach (Transform child in go.transform.Children.ToArray())
        if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, isActive);
    }

    internal static void EnabledChanged(Behaviour b, bool enabled)
    {
      if (!(b is MonoBehaviour mb)) return;
      if (enabled) Wake(mb);
      else if (mb.m_Awoken) Messages.Invoke(mb, "OnDisable", null, false);
    }

    internal static void ComponentDestroyed(Component c, bool wasActive)
    {
      if (!(c is MonoBehaviour mb) || mb.m_Destroyed) return;
      if (wasActive && mb.enabled && mb.m_Awoken) Messages.Invoke(mb, "OnDisable", null, false);
      if (mb.m_Awoken) Messages.Invoke(mb, "OnDestroy", null, false);
      mb.StopAllCoroutines();
      s_Behaviours.Remove(mb);
    }
    #endregion

    /// <summary>Calls script messages by name: private ones and base classes included, as Unity does.</summary>
    internal static class Messages
    {
      static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_Cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

      static MethodInfo[] Find(Type type, string name)
      {
        var key = new KeyValuePair<Type, string>(type, name);
        if (s_Cache.TryGetValue(key, out MethodInfo[] found)) return found;
        List<MethodInfo> methods = new List<MethodInfo>();
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
          methods.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
            .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !methods.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
        return s_Cache[key] = methods.ToArray();
      }

      /// <summary>Calls the message and returns what it returned; an exception is logged.</summary>
      internal static object Call(Object target, string name, object value)
      {
        MethodInfo[] methods = Find(target.GetType(), name);
        MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1)
          && (value == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
          ?? methods.FirstOrDefault(x => x.GetParameters().Length == 1 && value == null && !x.GetParameters()[0].ParameterType.IsValueType)
          ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
        if (m == null) return null;
        try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); }
        return null;
      }

      internal static void CallAny(Object target, string name) { Call(target, name, null); }

      /// <summary>Calls the message if the script has it; true when it had.</summary>
      internal static bool Invoke(MonoBehaviour target, string name, object value, bool withArgument)
      {
        if (Find(target.GetType(), name).Length == 0) return false;
        object r = Call(target, name, value);
        // Any message that returns an IEnumerator is started as a coroutine here, Update and Awake
        // included; Unity allows that only for some messages, such as Start, and reports a script
        // error for Update.
        if (r is IEnumerator e && target != null && target.isActiveAndEnabled) target.StartCoroutine(e);
        return true;
      }
    }

    /// <summary>What Unity's serializer does to a new script: serialized List, array and AnimationCurve fields left null start empty.</summary>
    internal static class Serializer
    {
      internal static IEnumerable<FieldInfo> SerializedFields(Type type)
      {
        for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
          foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
              yield return f;
      }

      internal static void FillEmptyCollections(Object c)
      {
        foreach (FieldInfo f in SerializedFields(c.GetType()))
        {
          if (f.GetValue(c) != null) continue;
          // Only arrays, Lists and AnimationCurves are filled; Unity's serializer also gives a
          // null serialized string field an empty string and a null field of a Serializable class
          // a new instance.
          if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
          else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
          else if (f.FieldType == typeof(AnimationCurve)) f.SetValue(c, new AnimationCurve());
        }
      }
    }
  }
}
