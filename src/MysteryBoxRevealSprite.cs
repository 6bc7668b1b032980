using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mystery box handed to the box opening: its sprites are tinted for the kind of box it is.
/// </summary>
public class MysteryBoxRevealSprite : MonoBehaviour
{
    [SerializeField]
    private List<AlriLix> m_BoxSprites = new List<AlriLix>();

    public void SwitchBoxSprite(eMysteryBoxType boxType)
    {
        eMysteryBoxType.SetMultiRampColor(boxType, m_BoxSprites);
    }
}
