using UnityEngine;

/// <summary>
/// A component told by the subjects it registered with when they change.
/// </summary>
public class SubjectObserver : MonoBehaviour
{
  public virtual void OnNotify(ISubject subject, object args)
  {
  }
}
