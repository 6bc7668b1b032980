using UnityEngine;

/// <summary>
/// A touchable button: it fires ButtonFiredResponse when pressed while enabled.
/// </summary>
public class UIButton : MonoBehaviour
{
  [SerializeField]
  protected bool m_IsEnabled = true;

  public event UIButtonResponse ButtonFiredResponse;

  public virtual void SetEnabled(bool isEnabled)
  {
    m_IsEnabled = isEnabled;
  }

  /// <summary>
  /// The button is pressed and released: it fires when enabled.
  /// </summary>
  public virtual void OnButtonFire()
  {
    if (m_IsEnabled && ButtonFiredResponse != null)
    {
      ButtonFiredResponse();
    }
  }
}
