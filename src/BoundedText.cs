using UnityEngine;

/// <summary>
/// A TextMesh kept inside the box of its BoxCollider: each new text starts at DefaultCharacterSize
/// and shrinks until it fits the box's width and height.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(TextMesh))]
public class BoundedText : MonoBehaviour
{
    public Color m_TextColor = Color.white;

    private TextMesh m_TextMesh;

    private float m_DefaultCharacterSize;

    /// <summary>
    /// The size every new text starts from; the TextMesh's character size when first used.
    /// </summary>
    public float DefaultCharacterSize
    {
        get
        {
            Initialize();
            return m_DefaultCharacterSize;
        }
        set
        {
            Initialize();
            m_DefaultCharacterSize = value;
        }
    }

    /// <summary>
    /// Runs on first use rather than in Awake, so a copy of this object (BoundedTextShadow clones
    /// it) does nothing until it is told to.
    /// </summary>
    private void Initialize()
    {
        if (m_TextMesh == null)
        {
            m_TextMesh = GetComponent<TextMesh>();
            m_DefaultCharacterSize = m_TextMesh.characterSize;
        }
    }

    public virtual void UpdateText(string text)
    {
        Initialize();
        m_TextMesh.text = text;
        m_TextMesh.color = m_TextColor;
        m_TextMesh.characterSize = m_DefaultCharacterSize;

        // Example: text 4 wide in a box 2 wide and high enough gives ratio 0.5, so the size halves.
        Vector3 textSize = m_TextMesh.GetComponent<Renderer>().bounds.size;
        Vector3 boxSize = Vector3.Scale(GetComponent<BoxCollider>().size, transform.lossyScale);
        float ratio = Mathf.Min(boxSize.x / textSize.x, boxSize.y / textSize.y);
        if (ratio < 1f)
        {
            m_TextMesh.characterSize *= ratio;
        }
    }

    public void SetTextColor(Color color)
    {
        Initialize();
        m_TextColor = color;
        m_TextMesh.color = color;
    }
}
