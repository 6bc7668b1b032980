// Stand-in for UnityEngine.Transform (Unity engine), written from the game's calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public partial class Transform : Component, IEnumerable
  {
    Transform m_Parent;
    internal readonly List<Transform> Children = new List<Transform>();
    Vector3 m_LocalPosition = Vector3.zero;
    Quaternion m_LocalRotation = Quaternion.identity;
    Vector3 m_LocalScale = Vector3.one;

    internal Transform() { }

    #region Hierarchy
    public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
    public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
    public int childCount { get { return Children.Count; } }
    public Transform GetChild(int index) { return Children[index]; }
    public IEnumerator GetEnumerator() { return Children.ToList().GetEnumerator(); }
    public void SetParent(Transform p) { SetParent(p, true); }
    public void SetParent(Transform p, bool worldPositionStays)
    {
      if (ReferenceEquals(p, m_Parent)) return;
      Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
      bool wasActive = gameObject.activeInHierarchy;
      if (m_Parent != null) m_Parent.Children.Remove(this);
      m_Parent = p;
      if (p != null) p.Children.Add(this);
      if (worldPositionStays)
      {
        position = pos; rotation = rot;
        Vector3 ps = p == null ? Vector3.one : p.lossyScale;
        m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
      }
      bool isActive = gameObject.activeInHierarchy;
      if (wasActive != isActive) EngineLoop.ActiveChanged(gameObject, isActive);
    }
    internal void SetParentRaw(Transform p)
    {
      if (m_Parent != null) m_Parent.Children.Remove(this);
      m_Parent = p;
      if (p != null) p.Children.Add(this);
    }
    static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
    /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
    public Transform Find(string n)
    {
      Transform t = this;
      foreach (string part in n.Split('/'))
      {
        if (part.Length == 0) continue;
        t = part == ".." ? t.m_Parent : t.Children.FirstOrDefault(c => c.name == part);
        if (t == null) return null;
      }
      return t;
    }
    #endregion

    #region Local
    public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
    public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
    public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
    public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
    #endregion

    #region World
    public Vector3 position
    {
      get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
      set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
    }
    public Quaternion rotation
    {
      get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
      set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
    }
    public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
    public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
    public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

    /// <summary>
    /// TransformPoint is internal in this stub, while Unity's Transform.TransformPoint is public.
    /// </summary>
    internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
      Vector3 local = Quaternion.Inverse(rotation) * (p - position);
      Vector3 s = lossyScale;
      return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
    }
    public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up); }
    #endregion
  }

}
