/*
 * Gives a bounded text a drop shadow: a TextMesh cloned from this object's own and parented to it
 * is brought in line after each UpdateText, copying colour, layout, text and rotation and sitting
 * at an offset scaled by character size.
 */
using UnityEngine;

public class BoundedTextShadow : BoundedText {

    [SerializeField]
    private Color m_ShadowColor = Color.black;

    [SerializeField]
    [Header( "Shadow" )]
    private Vector3 m_Offset;

    /// <summary>
    /// The text mesh for the shadow
    /// </summary>
    TextMesh m_ShadowText;

    TextMesh OriginalText
    {
        get
        {
            if( m_OriginalText == null )
            {
                m_OriginalText = GetComponent<TextMesh>();
            }
            return m_OriginalText;
        }
    }
    /// <summary>
    /// The original Text Mesh for this control
    /// </summary>
    private TextMesh m_OriginalText;

    public override void UpdateText(string text)
    {
        base.UpdateText(text);
        SetShadow();
    }

    /// <summary>
    /// Allows the shadow color to be changed at run-time
    /// </summary>
    /// <param name="shadowColor">Shadow color.</param>
    public void SetShadowColor(Color shadowColor)
    {
        m_ShadowColor = shadowColor;
        // Re-running UpdateText with the current text is what pushes the new colour onto the
        // shadow.
        UpdateText(OriginalText.text);
    }

    void SetShadow( )
    {
        if( m_ShadowText == null )
        {
            m_ShadowText = Instantiate( OriginalText ) as TextMesh;
            BoundedTextShadow boundedShadow = m_ShadowText.GetComponent<BoundedTextShadow>();
            // The clone carries a copy of this component; removing it keeps the shadow a plain
            // TextMesh that makes no shadow of its own.
            Object.Destroy( boundedShadow );
            m_ShadowText.transform.parent = OriginalText.transform;
            m_ShadowText.transform.localScale = Vector3.one;
        }

        m_ShadowText.color = m_ShadowColor;
        m_ShadowText.alignment = OriginalText.alignment;
        m_ShadowText.anchor = OriginalText.anchor;
        m_ShadowText.characterSize = OriginalText.characterSize;
        m_ShadowText.lineSpacing = OriginalText.lineSpacing;
        m_ShadowText.fontSize = OriginalText.fontSize;

        m_ShadowText.text = OriginalText.text;

        // The offset is measured per DefaultCharacterSize, so a character size twice that value
        // places the shadow twice as far from the text.
        m_ShadowText.transform.localPosition = m_Offset * ( OriginalText.characterSize / DefaultCharacterSize );
        m_ShadowText.transform.rotation = OriginalText.transform.rotation;
    }
}
