using UnityEngine;

/// <summary>
/// Faces its object one way or the other by the sign of its horizontal scale: the original facing is
/// the positive scale, the reverse the negative one.
/// </summary>
public class Flipper : MonoBehaviour
{
    private bool m_IsReversed = false;

    /// <summary>
    /// Applies the current facing again, e.g. after the object's model was replaced.
    /// </summary>
    public void Refresh()
    {
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (m_IsReversed ? -1f : 1f);
        transform.localScale = scale;
    }

    public void FlipToOriginal()
    {
        m_IsReversed = false;
        Refresh();
    }

    public void FlipToReverse()
    {
        m_IsReversed = true;
        Refresh();
    }
}
