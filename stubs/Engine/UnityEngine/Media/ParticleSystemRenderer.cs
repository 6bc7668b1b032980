// Stand-in for UnityEngine.ParticleSystemRenderer (Unity engine), written from the game's calls: the Renderer a
// ParticleSystem draws with, holding its trail material; no pictures.
namespace UnityEngine
{
  public class ParticleSystemRenderer : Renderer
  {
    public Material trailMaterial { get; set; }
  }
}
