/*
 * Shows localized text on a TextMesh, falling back to m_DefaultText, and shrinks the character
 * size until the text fits the BoxCollider's width. It can also wrap at spaces first. Initialize
 * runs lazily and captures the starting character size and text. UpdateText resets to that size
 * before Refresh measures the text again. So each new string is fitted from the default size, not
 * from the previous string's shrunk size.
 */
using TelraTia.Extensions;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(TextMesh))]
public class SpecialLocalizedText : MonoBehaviour
{
	public bool m_IsMultiline;

	private TextSizeCalculator m_TextSizeCalculator;

	private TextMesh m_TextMesh;

	private bool m_IsInitialize;

	public float m_CharacterSizeMin = 0.02f;

	public float m_MultilineCharacterSizeStep = 0.5f;

	public float m_MinSizeRatioForNewline = 0.5f;

	[Multiline]
	public string m_DefaultText = string.Empty;

	public string m_LocalizedKey = string.Empty;

	private float m_DefaultCharacterSize = 10f;

	private string m_CurrentText = string.Empty;

	public TextMesh TextMesh
	{
		get
		{
			return m_TextMesh;
		}
	}

	public string CurrentText
	{
		get
		{
			return m_CurrentText;
		}
	}

	public void Initialize()
	{
		if (!m_IsInitialize)
		{
			m_IsInitialize = true;
			m_TextMesh = GetComponent<TextMesh>();
			// Captured only once, on the first Initialize. Every later UpdateText starts again
			// from this size.
			m_DefaultCharacterSize = m_TextMesh.characterSize;
			m_CurrentText = m_TextMesh.text;
			m_TextSizeCalculator = new TextSizeCalculator(m_TextMesh);
		}
	}

	public virtual void SetKey(string key)
	{
		m_LocalizedKey = key;
		RefreshText();
	}

	public virtual void RefreshText()
	{
		string localizedString = LocalizationManager.Instance.GetLocalizedString(m_LocalizedKey);
		// A null or empty result, or the key coming back unchanged, uses the default text instead.
		if (string.IsNullOrEmpty(localizedString) || m_LocalizedKey == localizedString)
		{
			UpdateText(m_DefaultText);
		}
		else
		{
			UpdateText(localizedString);
		}
	}

	public virtual void UpdateText(string text)
	{
		Initialize();
		// The same text does nothing, including re-fitting. ForceRefresh exists to re-fit without
		// changing the text.
		if (!(text == m_TextMesh.text))
		{
			if (m_DefaultCharacterSize != m_TextMesh.characterSize)
			{
				m_TextMesh.characterSize = m_DefaultCharacterSize;
			}
			m_TextMesh.text = text;
			Refresh();
		}
	}

	public void ForceRefresh()
	{
		Refresh();
	}

	protected virtual string ParseAndReplaceText(string text)
	{
		return text;
	}

	protected void Refresh()
	{
		// Before Initialize has run there is no TextMesh, so this returns without updating
		// m_CurrentText.
		if (m_TextMesh == null)
		{
			return;
		}
		BoxCollider boxCollider = GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			Bounds bounds = boxCollider.bounds;
			// An inactive collider's bounds are not usable. So the size is rebuilt from the
			// collider size times every ancestor's localScale. For example, x 4 with ancestor
			// scales of 2 and 0.5 gives 4.
			if (!boxCollider.gameObject.activeInHierarchy)
			{
				Transform parent = boxCollider.transform.parent;
				Vector3 size = boxCollider.size;
				while (parent != null)
				{
					size = size.Mul(parent.localScale);
					parent = parent.parent;
				}
				bounds = new Bounds(base.transform.parent.InverseTransformPoint(boxCollider.transform.localPosition + boxCollider.center), size);
			}
			Vector3 eulerAngles = m_TextMesh.transform.eulerAngles;
			m_TextMesh.transform.eulerAngles = Vector3.zero;
			if (m_IsMultiline)
			{
				m_TextMesh.text = ResolveMultilineTextSize(m_TextMesh.text, bounds.size.x);
			}
			// Only shrinks the text, never enlarges it. For example, a box width of 3 with text
			// width 4 gives ratio 0.75, so size 0.1 becomes 0.075. The result never drops below
			// m_CharacterSizeMin.
			float ratio = bounds.size.x / m_TextSizeCalculator.Width;
			if (ratio < 1f)
			{
				m_TextMesh.characterSize = Mathf.Clamp(m_TextMesh.characterSize * ratio, m_CharacterSizeMin, m_TextMesh.characterSize);
			}
			m_TextMesh.transform.eulerAngles = eulerAngles;
		}
		m_CurrentText = m_TextMesh.text;
	}

	private string ResolveMultilineTextSize(string input, float lineLength)
	{
		if (m_TextSizeCalculator.Width < lineLength)
		{
			return input;
		}
		string[] words = input.Split(' ');
		string result = string.Empty;
		string currentLine = string.Empty;
		string candidateLine = string.Empty;
		foreach (string word in words)
		{
			candidateLine = ((currentLine == string.Empty) ? string.Empty : (currentLine + " "));
			candidateLine += word;
			if (m_TextSizeCalculator.GetTextWidth(candidateLine) * m_MinSizeRatioForNewline > lineLength)
			{
				// A single word too long for an empty line is kept on its own line, not split.
				if (currentLine != string.Empty)
				{
					result = result + currentLine + "\n";
				}
				currentLine = word;
			}
			else
			{
				currentLine = candidateLine;
			}
		}
		result += currentLine;
		return result;
	}
}
