using UnityEngine;

/// <summary>
/// The drag state of a scroller: where its drag was last seen. A scroller whose entries were loaded
/// again starts it afresh.
/// </summary>
public class ScrollBehaviour
{
    public Vector2 PreviousPosition { get; private set; }

    public void ResetScrollPreviousPosition(Vector2 position)
    {
        PreviousPosition = position;
    }
}
