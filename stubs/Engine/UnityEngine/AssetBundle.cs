// Stand-in for UnityEngine.AssetBundle (Unity engine), written from the game's calls: a named set of assets,
// loaded from its creation until Unload. The constructor is the stand-in's way to describe a loaded bundle.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public class AssetBundle : Object
  {
    static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
    readonly Object[] m_Assets;

    public AssetBundle(string name, params Object[] assets) { this.name = name; m_Assets = assets; s_Loaded.Add(this); }

    public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return s_Loaded.ToArray(); }
    public bool Contains(string name) { return m_Assets.Any(a => a != null && a.name == name); }
    public T LoadAsset<T>(string name) where T : Object { return m_Assets.OfType<T>().FirstOrDefault(a => a.name == name); }
    public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); }
  }
}
