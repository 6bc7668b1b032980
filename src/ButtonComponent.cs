using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button that tells its observers of its state: the observers the scene lists register on Start,
/// and each fire notifies them with ButtonState.ButtonFire.
/// </summary>
public class ButtonComponent : Subject
{
    public enum ButtonState
    {
        ButtonUp,
        ButtonFire
    }

    [SerializeField] private List<SubjectObserver> m_Listeners = new List<SubjectObserver>();

    public ButtonState State { get; private set; }

    protected virtual void Start()
    {
        foreach (SubjectObserver listener in m_Listeners)
        {
            RegisterObserver(listener);
        }
    }

    /// <summary>
    /// The button is pressed and released.
    /// </summary>
    public virtual void OnButtonFire()
    {
        State = ButtonState.ButtonFire;
        NotifyObservers(State);
    }
}
