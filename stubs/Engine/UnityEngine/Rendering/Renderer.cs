// Stand-in for UnityEngine.Renderer (Unity engine), written from the game's calls: holds the material, bounds
// and enabled state the game sets and reads; no pictures.
using System.Linq;

namespace UnityEngine
{
  public class Renderer : Component
  {
    bool m_HasWorldBounds, m_HasLocalBounds;
    Bounds m_WorldBounds, m_LocalBounds;

    public bool enabled { get; set; } = true;

    Material m_SharedMaterial;
    public Material sharedMaterial { get { return m_SharedMaterial ?? (m_SharedMaterial = DefaultMaterial()); } set { m_SharedMaterial = value; } }
    /// <summary>The material the renderer has when none was set (a text's: its font's).</summary>
    internal virtual Material DefaultMaterial() { return null; }
    /// <summary>This renderer's own copy of its material, made from sharedMaterial on first read (named "... (Instance)"), as Unity does.</summary>
    public Material material
    {
      get
      {
        Material shared = sharedMaterial;
        if (shared == null || ReferenceEquals(shared.m_Owner, this)) return shared;
        Material copy = new Material(shared) { name = shared.name + " (Instance)" };
        copy.m_Owner = this;
        return sharedMaterial = copy;
      }
      set { sharedMaterial = value; }
    }

    /// <summary>
    /// World bounds. Set, they stay where they were set (as Unity's override); else they follow the transform:
    /// localBounds if set, else the mesh's bounds, else an empty box at the position.
    /// </summary>
    public Bounds bounds
    {
      get
      {
        if (m_HasWorldBounds) return m_WorldBounds;
        Bounds local;
        if (m_HasLocalBounds) local = m_LocalBounds;
        else if (!ShapeBounds(out local)) return new Bounds(transform.position, Vector3.zero);
        return BoundsUtility.ToWorld(transform, local.center, local.size);
      }
      set { m_WorldBounds = value; m_HasWorldBounds = true; }
    }
    public Bounds localBounds
    {
      get { return m_HasLocalBounds ? m_LocalBounds : ShapeBounds(out Bounds b) ? b : new Bounds(Vector3.zero, Vector3.zero); }
      set { m_LocalBounds = value; m_HasLocalBounds = true; m_HasWorldBounds = false; }
    }
    internal virtual bool ShapeBounds(out Bounds local) { local = default(Bounds); return false; }

    /// <summary>True when enabled, active and inside the view of an enabled camera that draws its layer.</summary>
    public bool isVisible
    {
      get
      {
        if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
        Bounds b = bounds;
        return Object.FindObjectsOfType<Camera>().Any(c => c.Sees(b, gameObject.layer));
      }
    }
  }
}
