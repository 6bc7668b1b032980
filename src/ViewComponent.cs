using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part of a view, told when its view is loaded and when it opens and closes.
/// </summary>
public class ViewComponent : MonoBehaviour
{
  public virtual void OnViewLoaded(Dictionary<string, object> parameters)
  {
  }

  public virtual void StartOpeningSequence()
  {
  }

  public virtual void StartClosingSequence()
  {
  }
}
