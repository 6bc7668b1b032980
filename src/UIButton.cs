using UnityEngine;

/// <summary>
/// A touchable button: it fires ButtonFiredResponse (and tells its observers) when pressed while enabled. Its sprite shows the
/// up, down and disabled states by name. Touches reach it through its TouchHandler: one that begins
/// on its collider presses it, and ending there fires it.
/// </summary>
public class UIButton : Subject, ITouchable
{
  private const string UI_LAYER = "UI";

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

  private TouchableComponent m_TouchableComponent;
  private bool m_IsTouched;

  /// <summary>
  /// The handler the button receives its touches through, registered at the TouchManager as the
  /// button starts (or when asked for before).
  /// </summary>
  public TouchHandler TouchHandler
  {
    get
    {
      RegisterTouchHandler();
      return m_TouchableComponent.getTouchHandler();
    }
  }

  protected virtual void Start()
  {
    RegisterTouchHandler();
  }

  private void RegisterTouchHandler()
  {
    if (m_TouchableComponent == null)
    {
      m_TouchableComponent = new TouchableComponent(this, false);
      m_TouchableComponent.RegisterTouchComponent(TouchHandler.Priority.Interface6);
    }
    m_TouchableComponent.getTouchHandler().m_SwallowsTouches = m_SwallowsTouches;
  }

  public event UIButtonResponse ButtonDownResponse;

  public event UIButtonResponse ButtonUpResponse;

  /// <summary>
  /// ButtonFire while the button tells its listeners that it fired, else ButtonUp.
  /// </summary>
  public ButtonComponent.ButtonState State { get; private set; }

  /// <summary>
  /// Drops the touch pressing the button, so that its release does not fire it.
  /// </summary>
  public void CancelButton()
  {
    if (m_IsTouched)
    {
      m_IsTouched = false;
      OnButtonCancel();
    }
  }

  /// <summary>
  /// Whether a touch on the button is kept from what lies under it.
  /// </summary>
  public void SetSwallowsTouches(bool swallowsTouches)
  {
    m_SwallowsTouches = swallowsTouches;
    RegisterTouchHandler();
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
    if (m_IsEnabled)
    {
      State = ButtonComponent.ButtonState.ButtonFire;
      if (ButtonFiredResponse != null)
      {
        ButtonFiredResponse();
      }
      NotifyObservers(State);
      State = ButtonComponent.ButtonState.ButtonUp;
    }
  }

  /// <summary>
  /// Whether what an observer is told (the subject and its args) is this button firing.
  /// </summary>
  public bool IsFired(ISubject subject, object args)
  {
    return ReferenceEquals(subject, this) && args is ButtonComponent.ButtonState && (ButtonComponent.ButtonState)args == ButtonComponent.ButtonState.ButtonFire;
  }

  #region ITouchable
  public bool OnTouchBegan(TouchEvent evt)
  {
    m_IsTouched = IsTouchedBy(this, evt) && OnButtonDown();
    return m_IsTouched;
  }

  public void OnTouchMoved(TouchEvent evt)
  {
    if (m_IsTouched && !IsTouchedBy(this, evt))
    {
      m_IsTouched = false;
      OnButtonCancel();
    }
  }

  public void OnTouchEnded(TouchEvent evt)
  {
    if (m_IsTouched)
    {
      m_IsTouched = false;
      OnButtonFire();
    }
  }

  /// <summary>
  /// Whether the touch lies on the button's collider, as the camera that shows the button sees it.
  /// </summary>
  public static bool IsTouchedBy(Behaviour button, TouchEvent evt)
  {
    Collider2D buttonCollider = button.GetComponent<Collider2D>();
    if (buttonCollider == null || !button.isActiveAndEnabled)
    {
      return false;
    }

    Vector3 point = ShowingCamera(button).ScreenToWorldPoint(evt.position);
    point.z = buttonCollider.bounds.center.z;
    return buttonCollider.bounds.Contains(point);
  }

  /// <summary>
  /// The camera that shows the object: the GUI camera for one on the UI layer (the interface, which stays
  /// at rest), else the main camera (the world, which the map moves).
  /// </summary>
  public static Camera ShowingCamera(Component shown)
  {
    return shown.gameObject.layer == LayerMask.NameToLayer(UI_LAYER) ? CameraManager.Instance.GUICamera : CameraManager.Instance.MainCamera;
  }
  #endregion
}
