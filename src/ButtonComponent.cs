using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button that tells its observers of its state: the observers the scene lists register on Start,
/// and each fire notifies them with ButtonState.ButtonFire. A finger fires it as it fires a UIButton:
/// a touch that begins on its collider and ends without moving off it.
/// </summary>
public class ButtonComponent : Subject, ITouchable
{
    public enum ButtonState
    {
        ButtonUp,
        ButtonFire
    }

    [SerializeField] private List<SubjectObserver> m_Listeners = new List<SubjectObserver>();

    private TouchableComponent m_TouchableComponent;
    private bool m_IsTouched;

    public ButtonState State { get; private set; }

    protected virtual void Start()
    {
        foreach (SubjectObserver listener in m_Listeners)
        {
            RegisterObserver(listener);
        }
        m_TouchableComponent = new TouchableComponent(this, false);
        m_TouchableComponent.RegisterTouchComponent(TouchHandler.Priority.Interface6);
    }

    /// <summary>
    /// The button is pressed and released.
    /// </summary>
    public virtual void OnButtonFire()
    {
        State = ButtonState.ButtonFire;
        NotifyObservers(State);
    }

    #region ITouchable
    public bool OnTouchBegan(TouchEvent evt)
    {
        m_IsTouched = UIButton.IsTouchedBy(this, evt);
        return m_IsTouched;
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        m_IsTouched = m_IsTouched && UIButton.IsTouchedBy(this, evt);
    }

    public void OnTouchEnded(TouchEvent evt)
    {
        if (m_IsTouched)
        {
            m_IsTouched = false;
            OnButtonFire();
        }
    }
    #endregion
}
