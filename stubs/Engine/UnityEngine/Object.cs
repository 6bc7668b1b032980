// Stand-in for UnityEngine.Object (Unity engine), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public partial class Object
  {
    static int s_NextId = 1;
    readonly int m_InstanceId = s_NextId++;
    internal bool m_Destroyed;
    string m_Name = "";

    public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
    public int GetInstanceID() { return m_InstanceId; }
    public override int GetHashCode() { return m_InstanceId; }
    public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
    public override string ToString() { return name + " (" + GetType().FullName + ")"; }

    static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
    public static bool operator ==(Object a, Object b)
    {
      if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
      return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public static implicit operator bool(Object o) { return !IsNull(o); }

    public static void Destroy(Object obj) { Destroy(obj, 0f); }
    public static void Destroy(Object obj, float t)
    {
      if (IsNull(obj)) return;
      EngineLoop.ScheduleDestroy(obj, Time.time + t);
    }
    public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
    /// <summary>
    /// allowDestroyingAssets is ignored in this stub, so an asset is destroyed like any other
    /// object, whereas Unity refuses to destroy an asset and logs an error unless the flag is true.
    /// </summary>
    public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
    {
      if (IsNull(obj)) return;
      obj.DestroyNow();
    }

    /// <summary>Destroys the object now: a GameObject with its components and children, a component alone.</summary>
    internal virtual void DestroyNow() { m_Destroyed = true; }

    public static void DontDestroyOnLoad(Object target)
    {
      GameObject go = target as GameObject ?? (target as Component)?.gameObject;
      // This stub marks the root of a child object so that the root is kept. Unity keeps only root
      // GameObjects, or components on them, and for a child it logs a warning.
      if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
    }

    public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
    public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
    {
      T copy = (T)Clone(original, parent, worldPositionStays);
      return copy;
    }
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
      return Instantiate(original, position, rotation, null);
    }
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
      T copy = (T)Clone(original, parent, false);
      Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
      if (t != null) { t.position = position; t.rotation = rotation; }
      return copy;
    }
    public static Object Instantiate(Object original) { return Clone(original, null, true); }
    public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false); }
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
      return Instantiate<Object>(original, position, rotation, null);
    }

    static Object Clone(Object original, Transform parent, bool worldPositionStays)
    {
      if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
      if (original is Component c)
      {
        GameObject go = GameObjectCloner.Clone(c.gameObject, parent, worldPositionStays);
        return GameObjectCloner.Counterpart(c, c.gameObject, go);
      }
      if (original is GameObject g) return GameObjectCloner.Clone(g, parent, worldPositionStays);
      Object copy = original.CloneAsset();
      copy.name = original.name + "(Clone)";
      return copy;
    }

    /// <summary>A copy of an asset (material, mesh, scriptable object): its fields copied.</summary>
    protected internal virtual Object CloneAsset()
    {
      Object copy = (Object)MemberwiseClone();
      typeof(Object).GetField("m_InstanceId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
        .SetValue(copy, s_NextId++);
      return copy;
    }

    public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
    public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    public static Object[] FindObjectsOfType(Type type)
    {
      List<Object> found = new List<Object>();
      foreach (GameObject go in GameObject.AllObjects.ToArray())
      {
        if (go == null || !go.activeInHierarchy) continue;
        if (type.IsInstanceOfType(go)) found.Add(go);
        foreach (Component c in go.m_Components)
          if (type.IsInstanceOfType(c) && c != null && (!(c is Behaviour b) || b.enabled)) found.Add(c);
      }
      Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
      found.CopyTo(typed);
      return typed;
    }
  }
}
