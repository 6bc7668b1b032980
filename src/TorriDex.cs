/*
 * Atlas data holding the sprite names and, for each resolution, sprite data keyed by those names.
 * A sprite index picks a name from m_Sprites, and that name picks the entry in a resolution's
 * SpriteDataList. The resolution is the last one, an explicit index, or one chosen from
 * AlriLix.ScreenScale while playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class TorriDex : MonoBehaviour
{
    protected const int INVALID_RESOLITION_INDEX = -1;

    [SerializeField]
    protected string	m_AtlasName;

    private AssetBundle m_SourceBundle;

    [SerializeField]
    private string m_CreatedVersion;

    [SerializeField]
    private string m_GeneratedVersion;

    [SerializeField]
    protected List<AtlasDataResolution> m_Resolutions = new List<AtlasDataResolution>();

    [SerializeField]
    protected List<string> m_Sprites = new List<string>();

    /// <summary>
    /// Starts at the sentinel, so the first GetCurrentResolutionSpriteDataByIndex call computes and
    /// caches the index; nothing in this class resets it.
    /// </summary>
    private int m_CurrentResolutionIndex = INVALID_RESOLITION_INDEX;

    public string AtlasName
    {
        get { return m_AtlasName; }
        set { m_AtlasName = value; }
    }

    public int SpriteCount
    {
        get
        {
            return m_Sprites.Count;
        }
    }

    public AssetBundle SourceBundle
    {
        get
        {
            return m_SourceBundle;
        }
        set
        {
            m_SourceBundle = value;
        }
    }

    public string CreatedVersion
    {
        get
        {
            return m_CreatedVersion;
        }
        set
        {
        }
    }

    public string GeneratedVersion
    {
        get
        {
            return m_GeneratedVersion;
        }
        set
        {
        }
    }

    public List<AtlasDataResolution> Resolutions
    {
        get { return m_Resolutions; }
    }

    public List<SpriteData> SpriteDataList
    {
        get
        {
            return GetCurrentResolutionSpriteDatas();
        }
    }

    public List<string> Sprites
    {
        get
        {
            return m_Sprites;
        }
    }

    public SpriteData GetSpriteDataByIndex(int index)
    {
        return GetSpriteDataByIndex(m_Resolutions.Count - 1, index);
    }

    public SpriteData GetSpriteDataByIndex(int resolution, int index)
    {
        return m_Resolutions[resolution].SpriteDataList[m_Sprites[index]];
    }

    public virtual SpriteData GetCurrentResolutionSpriteDataByIndex(int index)
    {
        if (m_CurrentResolutionIndex == INVALID_RESOLITION_INDEX)
        {
            m_CurrentResolutionIndex = GetCurrentResolutionIndex();
        }
        return m_Resolutions[m_CurrentResolutionIndex].SpriteDataList[m_Sprites[index]];
    }

    /// <summary>
    /// Recomputes the index on every call, unlike the cached index in
    /// GetCurrentResolutionSpriteDataByIndex, so the two can disagree if ScreenScale changes.
    /// </summary>
    public virtual List<SpriteData> GetCurrentResolutionSpriteDatas()
    {
        return m_Resolutions[GetCurrentResolutionIndex()].SpriteDataList.Values;
    }

    public virtual int GetCurrentResolutionIndex()
    {
        // Outside play mode the last resolution is used; an empty list gives -1.
        int resolutionIndex = m_Resolutions.Count - 1;
        if (Application.isPlaying)
        {
            // Walks back from the last entry, keeping each index whose Scale is at most
            // ScreenScale and stopping at the first that exceeds it. With scales [2, 1, 0.5] and
            // ScreenScale 1.2, it keeps index 2, then index 1, stops at scale 2 and returns 1.
            for (int i = m_Resolutions.Count - 1; i >= 0; --i)
            {
                if (AlriLix.ScreenScale >= m_Resolutions[i].Scale)
                {
                    resolutionIndex = i;
                }
                else
                {
                    break;
                }
            }
        }
        return resolutionIndex;
    }
}
