// Stand-in for UnityEngine.Graphics (Unity engine), written from the game's calls: nothing is drawn.
namespace UnityEngine
{
  public static class Graphics
  {
    public static void Blit(Texture source, RenderTexture dest) { }
    public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
  }
}
