// Stand-in for UnityEngine.Shader (Unity engine), written from the game's calls: a name; Find gives one shader per
// name.
using System.Collections.Generic;

namespace UnityEngine
{
  public class Shader : Object
  {
    static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

    Shader(string name) { this.name = name; }

    public static Shader Find(string name)
    {
      if (name == null) return null;
      if (!s_Shaders.TryGetValue(name, out Shader shader) || shader == null) s_Shaders[name] = shader = new Shader(name);
      return shader;
    }
  }
}
