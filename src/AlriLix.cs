using UnityEngine;

/// <summary>
/// The game's sprite: a quad whose material shows one sprite of an atlas, by name.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class AlriLix : MonoBehaviour
{
  [SerializeField]
  private string m_SpriteName;

  [SerializeField]
  private TorriDex m_Collection;

  private MeshRenderer m_MeshRenderer;

  /// <summary>
  /// The screen height the art was made for, at scale 1.
  /// </summary>
  private const float REFERENCE_SCREEN_HEIGHT = 1920.0f;

  /// <summary>
  /// The screen's size against the art's; atlases (TorriDex) pick their resolution by it.
  /// </summary>
  public static float ScreenScale { get { return Screen.height / REFERENCE_SCREEN_HEIGHT; } }

  public string SpriteName { get { return m_SpriteName; } }

  /// <summary>
  /// The sprite shown; setting it switches the sprite.
  /// </summary>
  public string CurrentSprite
  {
    get { return m_SpriteName; }
    set { SwitchSprite(value); }
  }

  /// <summary>
  /// The sprites of its atlas.
  /// </summary>
  public System.Collections.Generic.List<SpriteData> SpriteDataList
  {
    get { return m_Collection.SpriteDataList; }
  }

  public MeshRenderer MeshRenderer
  {
    get
    {
      if (m_MeshRenderer == null)
      {
        m_MeshRenderer = GetComponent<MeshRenderer>();
      }
      return m_MeshRenderer;
    }
  }

  /// <summary>
  /// The sprite's tint, held by its material.
  /// </summary>
  public Color color
  {
    get { return MeshRenderer.material.color; }
    set { MeshRenderer.material.color = value; }
  }

  /// <summary>
  /// The tint's alpha.
  /// </summary>
  public float Alpha
  {
    get { return color.a; }
    set
    {
      Color tint = color;
      tint.a = value;
      color = tint;
    }
  }

  public void SwitchSprite(string spriteName)
  {
    m_SpriteName = spriteName;
  }

  /// <summary>
  /// Shows a sprite of another atlas: the one named, or the sprite of the same name there.
  /// </summary>
  public void SwitchCollectionAndSprite(TorriDex collection, string spriteName = null)
  {
    m_Collection = collection;
    if (spriteName != null)
    {
      m_SpriteName = spriteName;
    }
  }
}
