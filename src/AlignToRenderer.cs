/*
 * Moves this object onto a chosen anchor point of another renderer's world-space bounding box,
 * then adds a fixed offset. That offset is stretched by how much the object's world scale has
 * changed since Awake. Awake records the starting lossy scale and Realign divides by it, so Awake
 * must run before any realign for the ratio to mean anything. Realign runs from Start when
 * enabled, from the context menu, from SetHardOffset or from outside callers, and the component
 * also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AlignToRenderer : MonoBehaviour
{
    /// <summary>
    /// Each anchor picks a vertical edge and a horizontal edge on its own: corner anchors set both,
    /// side anchors set one, and CENTRE keeps the bounds centre on both. z always stays at the
    /// bounds centre.
    /// </summary>
    private enum ePosition
    {
        CENTRE,
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        UPPER_LEFT,
        UPPER_RIGHT,
        LOWER_LEFT,
        LOWER_RIGHT
    }

    [SerializeField]
    private bool m_AlignOnStart = false;
    [SerializeField]
    private Renderer m_Reference = null;
    [SerializeField]
    private ePosition m_Anchor = ePosition.CENTRE;

    [SerializeField]
    private Vector3 m_HardOffset = Vector3.zero;

    private Vector3 m_Position = Vector3.zero;
    /// <summary>
    /// Baseline world scale captured in Awake; Realign divides the current lossy scale by it per
    /// axis.
    /// </summary>
    private Vector3 m_InitialScale = Vector3.zero;

    private void Awake()
    {
        m_InitialScale = transform.lossyScale;
    }

    private void Start()
    {
        if (m_AlignOnStart)
        {
            Realign();
        }
    }

    [ContextMenu("Realign")]
    public void Realign()
    {
        if (m_Reference != null)
        {
            // Start from the bounds centre; the two switches then overwrite only y and only x.
            // Example: UPPER_LEFT with bounds min (0,0,0) and max (4,2,0) gives (0,2,0).
            m_Position = m_Reference.bounds.center;

            switch (m_Anchor)
            {
                case ePosition.TOP:
                case ePosition.UPPER_LEFT:
                case ePosition.UPPER_RIGHT:
                    m_Position.y = m_Reference.bounds.max.y;
                    break;
                case ePosition.BOTTOM:
                case ePosition.LOWER_LEFT:
                case ePosition.LOWER_RIGHT:
                    m_Position.y = m_Reference.bounds.min.y;
                    break;
            }

            switch (m_Anchor)
            {
                case ePosition.LEFT:
                case ePosition.UPPER_LEFT:
                case ePosition.LOWER_LEFT:
                    m_Position.x = m_Reference.bounds.min.x;
                    break;
                case ePosition.RIGHT:
                case ePosition.UPPER_RIGHT:
                case ePosition.LOWER_RIGHT:
                    m_Position.x = m_Reference.bounds.max.x;
                    break;
            }

            // Example: lossy scale grown from 1 to 2 doubles the hard offset; a zero initial scale
            // component applies the offset in full on that axis.
            Vector3 scale = transform.lossyScale;
            scale.x = m_InitialScale.x != 0f ? scale.x / m_InitialScale.x : 1f;
            scale.y = m_InitialScale.y != 0f ? scale.y / m_InitialScale.y : 1f;
            scale.z = m_InitialScale.z != 0f ? scale.z / m_InitialScale.z : 1f;

            transform.position = m_Position + Vector3.Scale(m_HardOffset, scale);
        }
    }

    /// <summary>
    /// Stores the new offset and repositions at once, so the object moves even when m_AlignOnStart
    /// is off.
    /// </summary>
    public void SetHardOffset(Vector3 newHardOffset)
    {
        m_HardOffset = newHardOffset;

        Realign();
    }
}
