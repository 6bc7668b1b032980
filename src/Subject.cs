using System.Collections.Generic;

/// <summary>
/// A component that tells its registered observers of its changes; it can observe others too.
/// </summary>
public class Subject : SubjectObserver, ISubject
{
  private readonly List<SubjectObserver> m_Observers = new List<SubjectObserver>();

  public void RegisterObserver(SubjectObserver observer)
  {
    if (observer != null && !m_Observers.Contains(observer))
    {
      m_Observers.Add(observer);
    }
  }

  public void UnregisterObserver(SubjectObserver observer)
  {
    m_Observers.Remove(observer);
  }

  /// <summary>
  /// Tells each observer still alive; an observer may unregister while being told.
  /// </summary>
  public void NotifyObservers(object args)
  {
    foreach (SubjectObserver observer in m_Observers.ToArray())
    {
      if (observer != null)
      {
        observer.OnNotify(this, args);
      }
    }
  }

  /// <summary>
  /// Keeps the observers: a subclass may still tell them of its end after calling this.
  /// </summary>
  protected virtual void OnDestroy()
  {
  }
}
