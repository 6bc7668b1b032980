// Stand-in for UnityEngine.Component and Behaviour (Unity engine), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public partial class Component : Object
  {
    GameObject m_GameObject;
    internal void Attach(GameObject go) { m_GameObject = go; }

    public GameObject gameObject { get { return m_GameObject; } }
    public Transform transform { get { return m_GameObject?.transform; } }
    public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; } }
    public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
    public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

    public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
    public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
    public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
    public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
    public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
    public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
    public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
    public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
    public Component GetComponentInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
    public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
    public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(false, results); }
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
    public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
    public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }

    public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
    public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
    public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
    public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

    /// <summary>Destroying a component removes it from its object.</summary>
    internal override void DestroyNow()
    {
      if (m_Destroyed) return;
      // Destroying the Transform destroys its whole GameObject here, while Unity refuses to
      // destroy a Transform and logs an error instead.
      if (this is Transform) { m_GameObject.DestroyNow(); return; }
      EngineLoop.ComponentDestroyed(this, m_GameObject.activeInHierarchy);
      m_GameObject.m_Components.Remove(this);
      m_Destroyed = true;
    }
  }

  public partial class Behaviour : Component
  {
    bool m_Enabled = true;
    public bool enabled
    {
      get { return m_Enabled; }
      set
      {
        if (m_Enabled == value) return;
        m_Enabled = value;
        if (gameObject != null && gameObject.activeInHierarchy) EngineLoop.EnabledChanged(this, value);
      }
    }
    internal void SetEnabledRaw(bool value) { m_Enabled = value; }
    public bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
  }
}
