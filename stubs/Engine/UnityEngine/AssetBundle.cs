// Stand-in for UnityEngine.AssetBundle and AssetBundleCreateRequest (Unity engine): a bundle is the file it was
// loaded from; it holds no assets here, so LoadAsset finds nothing.
namespace UnityEngine
{
  public class AssetBundle : Object
  {
    public static AssetBundle LoadFromFile(string path)
    {
      return System.IO.File.Exists(path) ? new AssetBundle { name = System.IO.Path.GetFileNameWithoutExtension(path) } : null;
    }

    public T LoadAsset<T>(string name) where T : Object { return null; }

    public void Unload(bool unloadAllLoadedObjects) { }
  }

  public class AssetBundleCreateRequest : AsyncOperation
  {
    public AssetBundle assetBundle { get; internal set; }
  }
}
