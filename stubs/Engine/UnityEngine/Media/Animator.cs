// Stand-in for UnityEngine.Animator (Unity engine), written from the game's calls: holds the parameters and the one
// layer's current state, and plays the state's clip in game time. Each frame (ComponentTicker, after Update) a set
// trigger naming a state enters it (from any state, itself included) and the state's time advances by deltaTime ×
// speed × the controller's speed multiplier parameter; the clip's AnimationEvents passed are sent as messages to this
// GameObject with the parameter their receiver takes. A clip that does not loop stays on its state past its length.
// Play/CrossFade change the state at once (cross-fades are not blended). Parameters are kept by Rebind and
// controller changes (Unity would restore the asset's defaults, which the stand-in does not know).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
  public class Animator : Behaviour, ComponentTicker.ITicked
  {
    RuntimeAnimatorController m_Controller;
    /// <summary>The running state; readonly so a copy made by Instantiate starts afresh, as Unity's does.</summary>
    readonly Playback m_Run = new Playback();

    class Playback
    {
      public readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
      public readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
      public readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
      public readonly List<int> m_Triggers = new List<int>();
      public string m_State;
      public float m_Time;      // seconds into the state's clip; past the length for a clip that has ended
      public bool m_Fresh;      // just entered: events at the start time are due
      public int m_Version;     // changes on every state entry, to stop delivering an old state's events
    }

    public Animator() { ComponentTicker.Add(this); }

    public float speed { get; set; } = 1f;
    public int layerCount { get { return 1; } }
    public bool isInitialized { get { return m_Controller != null && gameObject != null && gameObject.activeInHierarchy; } }

    public RuntimeAnimatorController runtimeAnimatorController
    {
      get { return m_Controller; }
      set { if (ReferenceEquals(m_Controller, value)) return; m_Controller = value; Rebind(); }
    }

    public static int StringToHash(string name)
    {
      uint crc = 0xFFFFFFFF;
      foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
      {
        crc ^= b;
        for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
      }
      return (int)~crc;
    }

    #region Parameters
    public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
    public void SetTrigger(int id) { if (!m_Run.m_Triggers.Contains(id)) m_Run.m_Triggers.Add(id); }
    public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
    public void ResetTrigger(int id) { m_Run.m_Triggers.Remove(id); }
    public void SetFloat(string name, float value) { m_Run.m_Floats[StringToHash(name)] = value; }
    public void SetFloat(int id, float value) { m_Run.m_Floats[id] = value; }
    public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
    public float GetFloat(int id) { return m_Run.m_Floats.TryGetValue(id, out float v) ? v : 0f; }
    public void SetInteger(string name, int value) { m_Run.m_Ints[StringToHash(name)] = value; }
    public void SetInteger(int id, int value) { m_Run.m_Ints[id] = value; }
    public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
    public int GetInteger(int id) { return m_Run.m_Ints.TryGetValue(id, out int v) ? v : 0; }
    public void SetBool(string name, bool value) { m_Run.m_Bools[StringToHash(name)] = value; }
    public void SetBool(int id, bool value) { m_Run.m_Bools[id] = value; }
    public bool GetBool(string name) { return GetBool(StringToHash(name)); }
    public bool GetBool(int id) { return m_Run.m_Bools.TryGetValue(id, out bool v) && v; }
    #endregion

    #region States
    /// <summary>Enters the state; if it is already the current one and no time is given, it goes on playing.</summary>
    public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
    {
      if (normalizedTime == float.NegativeInfinity && m_Run.m_State == stateName) return;
      GoTo(stateName, normalizedTime == float.NegativeInfinity ? 0f : normalizedTime * ClipLength(stateName));
    }
    public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
    {
      GoTo(stateName, normalizedTimeOffset == float.NegativeInfinity ? 0f : normalizedTimeOffset * ClipLength(stateName));
    }
    public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
    {
      GoTo(stateName, fixedTimeOffset);
    }

    /// <summary>Back to no state, with no trigger set.</summary>
    public void Rebind()
    {
      m_Run.m_State = null;
      m_Run.m_Time = 0f;
      m_Run.m_Triggers.Clear();
      m_Run.m_Version++;
    }

    /// <summary>Ends the recorder's playback mode; the stand-in has no recorder, so there is nothing to end.</summary>
    public void StopPlayback() { }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
    {
      if (m_Run.m_State == null || layerIndex != 0) return default(AnimatorStateInfo);
      AnimationClip clip = m_Controller?.StateClip(m_Run.m_State);
      float length = clip != null ? clip.length : 0f, rate = Math.Abs(StateSpeed);
      return new AnimatorStateInfo(m_Run.m_State, length > 0f ? m_Run.m_Time / length : 0f, rate > 0f ? length / rate : length);
    }

    float StateSpeed
    {
      get
      {
        string multiplier = m_Controller?.StateMachine.speedMultiplierParameter;
        return speed * (string.IsNullOrEmpty(multiplier) ? 1f : GetFloat(multiplier));
      }
    }

    float ClipLength(string state) { AnimationClip clip = m_Controller?.StateClip(state); return clip != null ? clip.length : 0f; }

    void GoTo(string state, float time)
    {
      if (m_Controller == null) { Debug.LogWarning("Animator is not playing an AnimatorController", this); return; }
      if (!m_Controller.HasState(state)) { Debug.LogWarning("Animator.GotoState: State could not be found", this); return; }
      m_Run.m_State = state;
      m_Run.m_Time = time;
      m_Run.m_Fresh = true;
      m_Run.m_Version++;
    }
    #endregion

    #region Playing
    void ComponentTicker.ITicked.Tick() { if (enabled) Update(Time.deltaTime); }

    /// <summary>Steps the Animator by deltaTime: a trigger naming a state enters it, then the state's clip plays on.</summary>
    public void Update(float deltaTime)
    {
      if (m_Controller == null) return;
      foreach (int trigger in m_Run.m_Triggers.ToArray())
      {
        string state = m_Controller.StateNames.FirstOrDefault(n => StringToHash(n) == trigger);
        if (state == null) continue;
        m_Run.m_Triggers.Remove(trigger);
        GoTo(state, 0f);
        break;
      }
      if (m_Run.m_State == null) return;

      AnimationClip clip = m_Controller.StateClip(m_Run.m_State);
      float length = clip != null ? clip.length : 0f;
      bool loop = clip != null && clip.isLooping && length > 0f;
      float prev = m_Run.m_Time, next = prev + deltaTime * StateSpeed;
      if (!loop && next < 0f) next = 0f;
      bool fresh = m_Run.m_Fresh;
      m_Run.m_Fresh = false;
      m_Run.m_Time = next;
      if (clip == null) return;

      // The events passed between prev and next (both ends when fresh), in playing order, over every loop passed.
      bool forward = next >= prev;
      int firstLoop = loop ? (int)Math.Floor(Math.Min(prev, next) / length) : 0;
      int lastLoop = loop ? Math.Min((int)Math.Floor(Math.Max(prev, next) / length), firstLoop + 1000) : 0;
      var due = new List<KeyValuePair<float, AnimationEvent>>();
      for (int k = firstLoop; k <= lastLoop; k++)
        foreach (AnimationEvent e in clip.events)
        {
          float at = k * length + Math.Max(0f, Math.Min(e.time, length));
          bool passed = forward ? (at > prev || fresh && at == prev) && at <= next : (at < prev || fresh && at == prev) && at >= next;
          if (passed) due.Add(new KeyValuePair<float, AnimationEvent>(at, e));
        }
      if (due.Count == 0) return;
      due = (forward ? due.OrderBy(d => d.Key) : due.OrderByDescending(d => d.Key)).ToList();
      int version = m_Run.m_Version;
      foreach (var d in due)
      {
        if (this == null || !isActiveAndEnabled || m_Run.m_Version != version) return;
        SendEvent(d.Value, clip);
      }
    }

    /// <summary>Sends the event's message to this GameObject's scripts, with the parameter the receiving method takes.</summary>
    void SendEvent(AnimationEvent e, AnimationClip clip)
    {
      if (string.IsNullOrEmpty(e.functionName)) { Debug.LogError("'" + clip.name + "' AnimationEvent has no function name specified!", this); return; }
      MethodInfo receiver = gameObject.GetComponents<MonoBehaviour>().Select(mb => FindReceiver(mb.GetType(), e.functionName)).FirstOrDefault(m => m != null);
      if (receiver == null)
      {
        Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver! Are you missing a component?", this);
        return;
      }
      Type arg = receiver.GetParameters().Length == 1 ? receiver.GetParameters()[0].ParameterType : null;
      object value = arg == null ? null
        : arg == typeof(AnimationEvent) ? e
        : arg == typeof(float) ? e.floatParameter
        : arg == typeof(int) || arg.IsEnum ? e.intParameter
        : arg == typeof(string) ? e.stringParameter
        : (object)e.objectReferenceParameter;
      if (arg != null && arg.IsEnum) value = Enum.ToObject(arg, e.intParameter);
      gameObject.SendMessage(e.functionName, value, SendMessageOptions.DontRequireReceiver);
    }

    static MethodInfo FindReceiver(Type type, string name)
    {
      for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (m.Name == name && m.GetParameters().Length <= 1) return m;
      return null;
    }
    #endregion
  }
}
