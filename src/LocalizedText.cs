using UnityEngine;

/// <summary>
/// A text mesh showing the localized string of a key.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class LocalizedText : MonoBehaviour
{
  [SerializeField]
  protected string m_Key;

  protected TextMesh m_TextMesh;

  public string CurrentText { get { return TextMesh.text; } }

  protected TextMesh TextMesh
  {
    get
    {
      if (m_TextMesh == null)
      {
        m_TextMesh = GetComponent<TextMesh>();
      }
      return m_TextMesh;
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
    UpdateText(LocalizationManager.Instance.GetLocalizedString(m_Key));
  }

  public virtual void UpdateText(string text)
  {
    TextMesh.text = text;
  }
}
