// Instantiate for the engine stand-in: a copy of a GameObject, its children and its components' serialized
// fields, references inside the copied hierarchy pointing at their copies, as Unity's Instantiate does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  internal static class GameObjectCloner
  {
    static Dictionary<Object, Object> s_LastMap = new Dictionary<Object, Object>();

    internal static Object Counterpart(Object original, GameObject originalRoot, GameObject copyRoot)
    {
      return s_LastMap.TryGetValue(original, out Object copy) ? copy : null;
    }

    internal static GameObject Clone(GameObject original, Transform parent, bool worldPositionStays)
    {
      Dictionary<Object, Object> map = new Dictionary<Object, Object>();
      GameObject copy = CopyTree(original, map);
      copy.name = original.name + "(Clone)";
      foreach (var pair in map.ToArray())
        if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
      Transform t = copy.transform;
      if (parent != null)
      {
        if (worldPositionStays) { t.SetParentRaw(parent); t.position = original.transform.position; t.rotation = original.transform.rotation; }
        else t.SetParentRaw(parent);
      }
      s_LastMap = map;
      if (copy.activeInHierarchy) EngineLoop.ActiveChanged(copy, true);
      return copy;
    }

    /// <summary>Builds the copy inactive, so no script wakes before all fields are copied.</summary>
    static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
    {
      GameObject copy = new GameObject(original.name);
      copy.SetActiveRaw(false);
      copy.layer = original.layer; copy.tag = original.tag;
      map[original] = copy;
      map[original.transform] = copy.transform;
      copy.transform.localPosition = original.transform.localPosition;
      copy.transform.localRotation = original.transform.localRotation;
      copy.transform.localScale = original.transform.localScale;
      foreach (Component c in original.m_Components)
      {
        if (c is Transform || c == null) continue;
        Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
        cc.Attach(copy);
        copy.m_Components.Add(cc);
        map[c] = cc;
        if (c is Behaviour b && !b.enabled) ((Behaviour)cc).SetEnabledRaw(false);
        if (cc is MonoBehaviour mb) EngineLoop.Register(mb);
      }
      foreach (Transform child in original.transform.Children)
      {
        GameObject childCopy = CopyTree(child.gameObject, map);
        childCopy.transform.SetParentRaw(copy.transform);
      }
      copy.SetActiveRaw(original.activeSelf);
      return copy;
    }

    static IEnumerable<FieldInfo> CopiedFields(Type type)
    {
      if (type.Assembly == typeof(Object).Assembly)
      {
        for (Type t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
          foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            yield return f;
        yield break;
      }
      foreach (FieldInfo f in EngineLoop.Serializer.SerializedFields(type)) yield return f;
      for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        if (t.Assembly == typeof(Object).Assembly && t != typeof(Component) && t != typeof(Behaviour))
          foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            yield return f;
    }

    static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
    {
      foreach (FieldInfo f in CopiedFields(from.GetType()))
        if (!f.IsInitOnly) f.SetValue(to, CopyValue(f.GetValue(from), map));
    }

    static object CopyValue(object value, Dictionary<Object, Object> map)
    {
      switch (value)
      {
        case null: return null;
        case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
        case Array a:
          Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
          for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
          return na;
        case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
          IList nl = (IList)Activator.CreateInstance(value.GetType());
          foreach (object item in l) nl.Add(CopyValue(item, map));
          return nl;
        case ValueType v when v.GetType().Assembly != typeof(object).Assembly && v.GetType().Assembly != typeof(Object).Assembly && !v.GetType().IsEnum && v.GetType().IsDefined(typeof(SerializableAttribute), false):
          // A serializable struct of the game is copied field by field, its references pointing at their copies.
          object ns = Activator.CreateInstance(v.GetType());
          foreach (FieldInfo f in EngineLoop.Serializer.SerializedFields(v.GetType())) f.SetValue(ns, CopyValue(f.GetValue(v), map));
          return ns;
        // A plain class instance that is neither a Unity object, an array nor a List, such as an
        // object of a [Serializable] class, is shared with the original here, whereas Unity's
        // Instantiate gives the copy an instance of its own.
        default: return value;
      }
    }
  }
}
