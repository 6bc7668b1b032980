using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An outlined text with shadows under it: each shadow is a copy of the text drawn behind it.
/// </summary>
public class MultiShadowTextOutline : TextOutline
{
    [Header("Shadows")]
    [SerializeField]
    private List<ShadowComponent> m_ShadowComponents = new List<ShadowComponent>();

    /// <summary>
    /// Whether the text is laid out on more than one line (its outline then takes the lighter blur).
    /// </summary>
    public bool m_IsMultiline;

    public List<ShadowComponent> ShadowComponents { get { return m_ShadowComponents; } }

    /// <summary>
    /// One shadow of the text: the object that draws it.
    /// </summary>
    [System.Serializable]
    public class ShadowComponent
    {
        public GameObject ShadowObject;

        /// <summary>
        /// The shadow's copy of the text takes the colour.
        /// </summary>
        public void UpdateShadowColor(Color color)
        {
            ShadowObject.GetComponent<TextMesh>().color = color;
        }
    }
}
