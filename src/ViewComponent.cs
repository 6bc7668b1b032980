using UnityEngine;

/// <summary>
/// A part of a view that runs its own opening and closing sequences when its view does.
/// </summary>
public class ViewComponent : MonoBehaviour
{
  public virtual void StartOpeningSequence()
  {
  }

  public virtual void StartClosingSequence()
  {
  }
}
