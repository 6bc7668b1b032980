using UnityEngine;

/// <summary>
/// A text mesh showing the localized string of a key, in m_TextColor; a key with no string shows
/// m_DefaultText.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class LocalizedText : MonoBehaviour
{
  [SerializeField]
  protected string m_Key;

  [Multiline]
  public string m_DefaultText = string.Empty;

  public Color m_TextColor = Color.white;

  protected TextMesh m_TextMesh;

  private float m_DefaultCharacterSize;

  public string CurrentText { get { return TextMesh.text; } }

  protected TextMesh TextMesh
  {
    get
    {
      if (m_TextMesh == null)
      {
        m_TextMesh = GetComponent<TextMesh>();
        m_DefaultCharacterSize = m_TextMesh.characterSize;
      }
      return m_TextMesh;
    }
  }

  /// <summary>
  /// The TextMesh's character size when the text was first used.
  /// </summary>
  public float DefaultCharacterSize
  {
    get
    {
      // The TextMesh property takes the size on first use.
      return TextMesh != null ? m_DefaultCharacterSize : 0f;
    }
  }

  protected virtual void OnDestroy()
  {
  }

  public void SetKey(string key)
  {
    m_Key = key;
    RefreshText();
  }

  public virtual void RefreshText()
  {
    string localizedString = LocalizationManager.Instance.GetLocalizedString(m_Key);
    // A missing entry, or one that comes back as the key itself, falls back to m_DefaultText.
    UpdateText(string.IsNullOrEmpty(localizedString) || localizedString == m_Key ? m_DefaultText : localizedString);
  }

  public void ForceRefresh()
  {
    RefreshText();
  }

  public virtual void UpdateText(string text)
  {
    TextMesh.text = text;
    TextMesh.color = m_TextColor;
  }

  /// <summary>
  /// The colour is kept for every later text; refresh shows it on the current text now.
  /// </summary>
  public void SetTextColor(Color color, bool refresh)
  {
    m_TextColor = color;
    if (refresh)
    {
      UpdateText(CurrentText);
    }
  }
}
