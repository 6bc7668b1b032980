/*
 * Keeps a second TextMesh in step with the localized text as its drop shadow: after each base
 * refresh or text update, SetShadow copies the layout settings and text across and places the
 * shadow at an offset.
 */
using UnityEngine;

public class LocalizedTextShadow : LocalizedText 
{

	[SerializeField][Header("Shadow")]
	private TextMesh m_ShadowText;

	[SerializeField]
	private Vector3 m_Offset;

	private TextMesh m_OriginalText;
	protected TextMesh OriginalText
	{
		get
		{
		    if (m_OriginalText == null)
		    {
		        m_OriginalText = GetComponent<TextMesh>();
		    }
		    return m_OriginalText;
		}
	}

    public override void RefreshText()
    {
        base.RefreshText();
        SetShadow();
    }

    public override void UpdateText(string text)
    {
        base.UpdateText(text);
        SetShadow();
    }

    public void SetMainColor(Color color)
	{
		OriginalText.color = color;
	}

	public void SetShadowColor(Color color)
	{
		if (m_ShadowText != null)
		{
			m_ShadowText.color = color;
		}
	}

	private void SetShadow()
	{	
		if (m_ShadowText != null)
		{
			m_ShadowText.alignment = OriginalText.alignment;
			m_ShadowText.anchor = OriginalText.anchor;
			m_ShadowText.characterSize = OriginalText.characterSize;
			m_ShadowText.lineSpacing = OriginalText.lineSpacing;
			m_ShadowText.fontSize = OriginalText.fontSize;

			m_ShadowText.text = OriginalText.text;

			// The offset scales with character size: at twice DefaultCharacterSize, the shadow
			// sits twice m_Offset away from the main text.
			m_ShadowText.transform.localPosition = m_Offset * (OriginalText.characterSize / DefaultCharacterSize);
		}
	}

}
