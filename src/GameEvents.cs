/*
 * Keeps a static map from each event to an ordered list of listeners, which are either Handler
 * delegates or objects with a matching method. Register adds a listener once and Unregister
 * removes it. Fire walks a snapshot of the list, calling delegates directly and finding other
 * listeners' methods by reflection on the event's name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Routes game events to their listeners: a registered listener is called on its method named after
/// the event, taking (object sender, params object[] args), or a registered handler is called itself.
/// Listeners are told in the order they registered.
/// </summary>
public static class GameEvents
{
  public delegate void Handler(object sender, params object[] args);

  private static readonly Dictionary<GameEvent, List<object>> s_Listeners = new Dictionary<GameEvent, List<object>>();

  public static void Register(GameEvent gameEvent, object listener)
  {
    List<object> listeners;
    if (!s_Listeners.TryGetValue(gameEvent, out listeners))
    {
      listeners = new List<object>();
      s_Listeners.Add(gameEvent, listeners);
    }

    // List.Contains uses Equals, so the same object, or a delegate with the same target and
    // method, is never added twice.
    if (!listeners.Contains(listener))
    {
      listeners.Add(listener);
    }
  }

  public static void Register(GameEvent gameEvent, Handler handler)
  {
    Register(gameEvent, (object)handler);
  }

  public static void Unregister(GameEvent gameEvent, Handler handler)
  {
    Unregister(gameEvent, (object)handler);
  }

  public static void Unregister(GameEvent gameEvent, object listener)
  {
    List<object> listeners;
    if (s_Listeners.TryGetValue(gameEvent, out listeners))
    {
      listeners.Remove(listener);
    }
  }

  public static void Fire(GameEvent gameEvent, object sender, params object[] args)
  {
    List<object> listeners;
    if (!s_Listeners.TryGetValue(gameEvent, out listeners))
    {
      return;
    }

    // Iterating a copy lets a listener register or unregister during Fire without breaking the
    // loop; listeners added during the call are told only on the next Fire.
    foreach (object listener in listeners.ToArray())
    {
      // A destroyed component listener is skipped.
      if (listener is UnityEngine.Object && (UnityEngine.Object)listener == null)
      {
        continue;
      }

      if (listener is Handler)
      {
        ((Handler)listener)(sender, args);
        continue;
      }

      // Reflection runs on every call; a listener without the method logs an error and the others
      // are still told.
      MethodInfo handler = FindHandler(listener.GetType(), gameEvent.ToString());
      if (handler == null)
      {
        Debug.LogError("The listener " + listener + " has no handler for " + gameEvent);
        continue;
      }

      handler.Invoke(listener, new object[] { sender, args });
    }
  }

  private static MethodInfo FindHandler(Type type, string name)
  {
    // DeclaredOnly with a walk up BaseType is needed because GetMethod does not return private
    // methods declared on base classes; the most derived match wins.
    for (Type t = type; t != null; t = t.BaseType)
    {
      MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                      null, new[] { typeof(object), typeof(object[]) }, null);
      if (method != null)
      {
        return method;
      }
    }
    return null;
  }
}
