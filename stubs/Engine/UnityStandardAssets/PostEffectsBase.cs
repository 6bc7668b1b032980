// Stand-in for UnityStandardAssets.ImageEffects.PostEffectsBase (Unity's Standard Assets), written from the
// game's calls: image effects are always supported; a material is made from the effect's shader.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
  [RequireComponent(typeof(Camera))]
  public class PostEffectsBase : MonoBehaviour
  {
    protected bool isSupported = true;

    protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
    {
      if (s == null) { enabled = false; return null; }
      if (m2Create != null && m2Create.shader == s) return m2Create;
      return new Material(s);
    }

    protected bool CheckSupport(bool needDepth) { isSupported = true; return isSupported; }

    public virtual bool CheckResources() { return isSupported; }

    protected virtual void Start() { CheckResources(); }

    protected void ReportAutoDisable() { Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform."); }
  }
}
