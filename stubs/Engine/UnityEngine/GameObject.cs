// Stand-in for UnityEngine.GameObject (Unity engine), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public sealed partial class GameObject : Object
  {
    internal static readonly List<GameObject> AllObjects = new List<GameObject>();

    internal readonly List<Component> m_Components = new List<Component>();
    internal bool m_DontDestroyOnLoad;
    /// <summary>A prefab asset: not in any scene, never active; its copies are.</summary>
    internal bool m_IsAsset;
    internal SceneManagement.Scene m_Scene;
    bool m_ActiveSelf = true;
    readonly Transform m_Transform;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, new Type[0]) { }
    public GameObject(string name, params Type[] components)
    {
      this.name = name;
      m_Scene = SceneManagement.SceneManager.GetActiveScene();
      AllObjects.Add(this);
      m_Transform = new Transform();
      m_Transform.Attach(this);
      m_Components.Add(m_Transform);
      foreach (Type t in components) AddComponent(t);
    }

    public GameObject gameObject { get { return this; } }
    public Transform transform { get { return m_Transform; } }
    /// <summary>
    /// Any int is kept as the layer here, whereas Unity accepts only 0 to 31 and logs an error for
    /// any other value.
    /// </summary>
    public int layer { get; set; }
    /// <summary>
    /// Any string is stored as the tag here, even one that is not a defined tag, for which Unity
    /// throws.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public bool activeSelf { get { return m_ActiveSelf; } }
    public bool activeInHierarchy
    {
      get { return m_ActiveSelf && !m_Destroyed && !m_IsAsset && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
    }
    public SceneManagement.Scene scene { get { return m_Scene; } }
    public bool CompareTag(string t) { return tag == t; }

    public void SetActive(bool value)
    {
      if (m_ActiveSelf == value) return;
      bool wasActive = activeInHierarchy;
      m_ActiveSelf = value;
      bool isActive = activeInHierarchy;
      if (wasActive != isActive) EngineLoop.ActiveChanged(this, isActive);
    }

    internal void SetActiveRaw(bool value) { m_ActiveSelf = value; }

    #region Components
    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
    public Component AddComponent(Type type)
    {
      foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
        foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
          if (needed != null && GetComponent(needed) == null) AddComponent(needed);
      Component c = (Component)Activator.CreateInstance(type, true);
      c.Attach(this);
      m_Components.Add(c);
      EngineLoop.Serializer.FillEmptyCollections(c);
      EngineLoop.ComponentAdded(c);
      return c;
    }

    public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
    public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && c != null); }
    public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
    public Component[] GetComponents(Type type) { return m_Components.Where(c => type.IsInstanceOfType(c) && c != null).ToArray(); }
    public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

    public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
    public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
    public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
    public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
    public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
    {
      List<Component> found = new List<Component>();
      CollectInChildren(type, includeInactive, found);
      return found.ToArray();
    }
    void CollectInChildren(Type type, bool includeInactive, List<Component> found)
    {
      if (!includeInactive && !activeInHierarchy) return;
      found.AddRange(GetComponents(type));
      foreach (Transform child in m_Transform.Children.ToArray()) child.gameObject.CollectInChildren(type, includeInactive, found);
    }

    public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
    /// <summary>
    /// This searches parents on inactive objects, and this object even when it is inactive, whereas
    /// Unity's overload without includeInactive returns components only from active objects.
    /// </summary>
    public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, true).FirstOrDefault(); }
    public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
    {
      List<Component> found = new List<Component>();
      for (Transform t = m_Transform; t != null; t = t.parent)
        if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents(type));
      return found.ToArray();
    }
    #endregion

    #region Messages
    public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
    public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
    public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
      bool received = false;
      foreach (Component c in m_Components.ToArray())
        if (c is MonoBehaviour mb && mb != null) received |= EngineLoop.Messages.Invoke(mb, methodName, value, true);
      if (!received && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }
    #endregion

    #region Find
    public static GameObject Find(string name)
    {
      if (name.Contains("/"))
      {
        string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
        GameObject root = AllObjects.FirstOrDefault(g => g != null && g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
        Transform t = root == null ? null : root.transform.Find(parts[1]);
        return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
      }
      return AllObjects.FirstOrDefault(g => g != null && g.name == name && g.activeInHierarchy);
    }
    #endregion

    internal override void DestroyNow()
    {
      if (m_Destroyed) return;
      // As Unity: the object's own scripts get OnDestroy while its children are still there, then the children go.
      bool wasActive = activeInHierarchy;
      foreach (Component c in m_Components.ToArray()) EngineLoop.ComponentDestroyed(c, wasActive);
      foreach (Transform child in m_Transform.Children.ToArray()) child.gameObject.DestroyNow();
      foreach (Component c in m_Components) c.m_Destroyed = true;
      if (m_Transform.parent != null) m_Transform.SetParent(null);
      m_Destroyed = true;
      AllObjects.Remove(this);
    }
  }

  public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
