using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprites of one atlas resolution, in atlas order, looked up by sprite name.
/// </summary>
[Serializable]
public class SpriteDataDictionary
{
    [SerializeField]
    private List<SpriteData> m_Values = new List<SpriteData>();

    public List<SpriteData> Values
    {
        get { return m_Values; }
    }

    /// <summary>
    /// The sprite of that name; a name not in the atlas throws, as a dictionary would.
    /// </summary>
    public SpriteData this[string name]
    {
        get
        {
            SpriteData spriteData = m_Values.Find(data => data.name == name);
            if (spriteData == null)
            {
                throw new KeyNotFoundException(name);
            }
            return spriteData;
        }
    }
}
