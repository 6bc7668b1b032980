// Stand-in for UnityEngine.AssetBundle and AssetBundleCreateRequest (Unity engine): a bundle loaded from a file
// holds no assets here, so LoadAsset finds nothing in it; the constructor with assets is the stand-in's way to
// describe a loaded bundle's contents. A bundle is loaded from its creation until Unload.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public class AssetBundle : Object
  {
    static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
    readonly Object[] m_Assets;

    public AssetBundle(string name, params Object[] assets) { this.name = name; m_Assets = assets; s_Loaded.Add(this); }

    public static AssetBundle LoadFromFile(string path)
    {
      return System.IO.File.Exists(path) ? new AssetBundle(System.IO.Path.GetFileNameWithoutExtension(path)) : null;
    }

    public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return s_Loaded.ToArray(); }
    public bool Contains(string name) { return m_Assets.Any(a => a != null && a.name == name); }
    public T LoadAsset<T>(string name) where T : Object { return m_Assets.OfType<T>().FirstOrDefault(a => a.name == name); }
    public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); }
  }

  public class AssetBundleCreateRequest : AsyncOperation
  {
    public AssetBundle assetBundle { get; internal set; }
  }
}
