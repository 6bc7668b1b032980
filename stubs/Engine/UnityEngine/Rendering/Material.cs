// Stand-in for UnityEngine.Material (Unity engine), written from the game's calls: holds the shader and the property
// values the game sets and reads; no pictures. Compared by reference, as Unity's materials are.
using System.Collections.Generic;

namespace UnityEngine
{
  public class Material : Object
  {
    /// <summary>Properties taken as declared by every shader here, so HasProperty answers true for them.</summary>
    static readonly HashSet<string> COMMON_PROPERTIES = new HashSet<string> { "_Color", "_MainTex" };

    Dictionary<string, object> m_Values = new Dictionary<string, object>();
    /// <summary>The renderer whose own instance this is (Renderer.material), if any.</summary>
    internal Renderer m_Owner;

    public Material(Shader shader) { this.shader = shader; }
    public Material(Material source)
    {
      shader = source.shader;
      name = source.name;
      m_Values = new Dictionary<string, object>(source.m_Values);
    }

    public Shader shader { get; set; }
    public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
    public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

    public bool HasProperty(string name) { return m_Values.ContainsKey(name) || COMMON_PROPERTIES.Contains(name); }

    T Get<T>(string name, T unset) { return m_Values.TryGetValue(name, out object v) && v is T t ? t : unset; }

    /// <summary>An unset "_Color" reads white (the usual shader default); other unset colours read clear.</summary>
    public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : Color.clear); }
    public void SetColor(string name, Color value) { m_Values[name] = value; }
    public float GetFloat(string name) { return Get(name, 0f); }
    public void SetFloat(string name, float value) { m_Values[name] = value; }
    public int GetInt(string name) { return (int)GetFloat(name); }
    public void SetInt(string name, int value) { SetFloat(name, value); }
    public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
    public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
    public Texture GetTexture(string name) { return Get<Texture>(name, null); }
    public void SetTexture(string name, Texture value) { m_Values[name] = value; }

    /// <summary>Offset and scale of a texture are held as Unity holds them: the vector "name_ST" (scale x, y, offset x, y).</summary>
    Vector4 GetST(string name) { return Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f)); }
    public Vector2 GetTextureOffset(string name) { Vector4 st = GetST(name); return new Vector2(st.z, st.w); }
    public void SetTextureOffset(string name, Vector2 value) { Vector4 st = GetST(name); m_Values[name + "_ST"] = new Vector4(st.x, st.y, value.x, value.y); }
    public Vector2 GetTextureScale(string name) { Vector4 st = GetST(name); return new Vector2(st.x, st.y); }
    public void SetTextureScale(string name, Vector2 value) { Vector4 st = GetST(name); m_Values[name + "_ST"] = new Vector4(value.x, value.y, st.z, st.w); }

    protected internal override Object CloneAsset()
    {
      Material copy = (Material)base.CloneAsset();
      copy.m_Values = new Dictionary<string, object>(m_Values);
      copy.m_Owner = null;
      return copy;
    }
  }
}
