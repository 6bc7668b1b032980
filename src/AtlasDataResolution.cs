using System;
using UnityEngine;

/// <summary>
/// The sprite data of an atlas at one resolution; Scale is the lowest screen scale it is used for.
/// </summary>
[Serializable]
public class AtlasDataResolution
{
    [SerializeField]
    private float m_Scale = 1.0f;

    [SerializeField]
    private SpriteDataDictionary m_SpriteDataList = new SpriteDataDictionary();

    public float Scale
    {
        get { return m_Scale; }
    }

    public SpriteDataDictionary SpriteDataList
    {
        get { return m_SpriteDataList; }
    }
}
