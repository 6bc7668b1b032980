// Stand-in for TMPro.TMP_Text (TextMesh Pro), written from the game's calls: holds the text, its colour and its font
// material; no pictures.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
  public abstract class TMP_Text : Graphic
  {
    public virtual string text { get; set; } = "";
    public void SetText(string sourceText) { text = sourceText; }
    public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

    /// <summary>The font material as held (shared).</summary>
    public abstract Material fontSharedMaterial { get; set; }
    /// <summary>This text's own instance of the font material, made on first read; afterwards fontSharedMaterial is that instance too.</summary>
    public abstract Material fontMaterial { get; set; }
    public override Material material { get { return fontMaterial; } set { fontMaterial = value; } }

    /// <summary>Held in the font material, as TextMesh Pro does.</summary>
    public Color32 outlineColor { get { return fontSharedMaterial.GetColor("_OutlineColor"); } set { fontSharedMaterial.SetColor("_OutlineColor", value); } }

    /// <summary>A TextMesh Pro SDF font material with the shader's defaults for the properties the game reads.</summary>
    internal static Material DefaultFontMaterial()
    {
      Material m = new Material(Shader.Find("TextMeshPro/Distance Field")) { name = "LiberationSans SDF Material" };
      m.SetColor("_FaceColor", Color.white);
      m.SetColor("_OutlineColor", Color.black);
      m.SetColor("_UnderlayColor", new Color(0f, 0f, 0f, 0.5f));
      return m;
    }
  }
}
