using UnityEngine;

/// <summary>
/// Moves its text by the offset its font needs to sit as laid out; each refresh adds the offset again,
/// so it is refreshed once after the text is set.
/// </summary>
public class FontOffset : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_Offset;

    public void RefreshOffset()
    {
        transform.localPosition += m_Offset;
    }
}
