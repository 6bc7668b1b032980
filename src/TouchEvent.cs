using UnityEngine;

/// <summary>
/// One touch as the TouchManager hands it on: its screen position and its move since the last frame.
/// </summary>
public class TouchEvent
{
  public Vector2 position;
  public Vector2 deltaPosition;
}
