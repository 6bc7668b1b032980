using UnityEngine;

/// <summary>
/// A touchable button: it fires ButtonFiredResponse when pressed while enabled. Its sprite shows the
/// up, down and disabled states by name.
/// </summary>
public class UIButton : MonoBehaviour
{
  [SerializeField]
  protected bool m_IsEnabled = true;

  public AlriLix m_Sprite;

  [SerializeField]
  protected AlriLix m_IconSprite;

  [SerializeField]
  protected string m_ActionKey;

  [SerializeField]
  private string m_SpriteUpName;

  [SerializeField]
  private string m_SpriteDownName;

  [SerializeField]
  private string m_SpriteDisableName;

  [SerializeField]
  private bool m_SwallowsTouches;

  public event UIButtonResponse ButtonFiredResponse;

  public event UIButtonResponse ButtonDownResponse;

  public event UIButtonResponse ButtonUpResponse;

  /// <summary>
  /// Whether a touch on the button is kept from what lies under it.
  /// </summary>
  public void SetSwallowsTouches(bool swallowsTouches)
  {
    m_SwallowsTouches = swallowsTouches;
  }

  public virtual void SetEnabled(bool isEnabled)
  {
    m_IsEnabled = isEnabled;
    RefreshVisualStartState();
  }

  /// <summary>
  /// Shows the up sprite, or the disabled one when the button is disabled.
  /// </summary>
  public virtual void RefreshVisualStartState()
  {
    SwitchSprite(m_IsEnabled ? m_SpriteUpName : m_SpriteDisableName);
  }

  /// <summary>
  /// An empty name leaves the sprite as it is.
  /// </summary>
  public virtual void SwitchSprite(string name)
  {
    if (m_Sprite != null && !string.IsNullOrEmpty(name))
    {
      m_Sprite.SwitchSprite(name);
    }
  }

  public virtual void SwitchIconSprite(string name)
  {
    if (m_IconSprite != null && !string.IsNullOrEmpty(name))
    {
      m_IconSprite.SwitchSprite(name);
    }
  }

  /// <summary>
  /// The button is touched: true, with the down sprite, when it is enabled.
  /// </summary>
  public virtual bool OnButtonDown()
  {
    if (m_IsEnabled)
    {
      SwitchSprite(m_SpriteDownName);
      if (ButtonDownResponse != null)
      {
        ButtonDownResponse();
      }
    }
    return m_IsEnabled;
  }

  /// <summary>
  /// The touch is released without firing.
  /// </summary>
  public virtual void OnButtonUp()
  {
    RefreshVisualStartState();
    if (ButtonUpResponse != null)
    {
      ButtonUpResponse();
    }
  }

  /// <summary>
  /// The touch moved off the button.
  /// </summary>
  public virtual void OnButtonCancel()
  {
    RefreshVisualStartState();
  }

  /// <summary>
  /// The button is pressed and released: it fires when enabled.
  /// </summary>
  public virtual void OnButtonFire()
  {
    RefreshVisualStartState();
    if (m_IsEnabled && ButtonFiredResponse != null)
    {
      ButtonFiredResponse();
    }
  }
}
