// Stand-in for UnityEngine.Camera (Unity engine), written from the game's calls: holds the settings the game sets and
// maps points between world, viewport and screen (orthographic or perspective); Render draws nothing (it creates its target texture).
using System.Linq;

namespace UnityEngine
{
  public class Camera : Behaviour
  {
    float? m_Aspect;

    /// <summary>The first enabled camera tagged "MainCamera".</summary>
    public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }

    public bool orthographic { get; set; }
    public float orthographicSize { get; set; } = 5f;
    public float fieldOfView { get; set; } = 60f;
    public float nearClipPlane { get; set; } = 0.3f;
    public float farClipPlane { get; set; } = 1000f;
    public int cullingMask { get; set; } = -1;
    public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
    public RenderTexture targetTexture { get; set; }

    public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
    public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
    /// <summary>Width over height of what it draws to, until set.</summary>
    public float aspect { get { return m_Aspect ?? (float)pixelWidth / pixelHeight; } set { m_Aspect = value; } }

    public void Render() { if (targetTexture != null) targetTexture.Create(); } // rendering into a texture creates it, as in Unity

    /// <summary>Half the height of the view at a distance in front of the camera.</summary>
    float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

    public Vector3 WorldToViewportPoint(Vector3 position)
    {
      Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
      float halfHeight = HalfHeight(local.z);
      return new Vector3(local.x / (2f * halfHeight * aspect) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
    }
    public Vector3 ViewportToWorldPoint(Vector3 position)
    {
      float halfHeight = HalfHeight(position.z);
      Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
      return transform.position + transform.rotation * local;
    }
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
      Vector3 v = WorldToViewportPoint(position);
      return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
    }
    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
      return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
    }

    /// <summary>Whether a world box on a layer is drawn by this camera: the layer is in the culling mask and the box meets the view.</summary>
    internal bool Sees(Bounds b, int layer)
    {
      if ((cullingMask & (1 << layer)) == 0) return false;
      float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue, minZ = float.MaxValue, maxZ = float.MinValue;
      for (int i = 0; i < 8; i++)
      {
        Vector3 corner = new Vector3((i & 1) != 0 ? b.max.x : b.min.x, (i & 2) != 0 ? b.max.y : b.min.y, (i & 4) != 0 ? b.max.z : b.min.z);
        Vector3 v = WorldToViewportPoint(corner);
        if (!orthographic && v.z <= 0f) continue;
        minX = Mathf.Min(minX, v.x); maxX = Mathf.Max(maxX, v.x);
        minY = Mathf.Min(minY, v.y); maxY = Mathf.Max(maxY, v.y);
        minZ = Mathf.Min(minZ, v.z); maxZ = Mathf.Max(maxZ, v.z);
      }
      return maxX >= 0f && minX <= 1f && maxY >= 0f && minY <= 1f && maxZ >= nearClipPlane && minZ <= farClipPlane;
    }
  }
}
