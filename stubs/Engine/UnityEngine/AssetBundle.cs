// Stand-in for UnityEngine.AssetBundle (Unity engine): the bundle an atlas (TorriDex) came from; no
// bundles are downloaded here.
namespace UnityEngine
{
  public class AssetBundle : Object
  {
  }
}
