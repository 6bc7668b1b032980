using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pony as the game shows it: its data and progression, and its stats at its level (the data's
/// stats plus what each level up to its own adds). It exists once a known pony is set.
/// </summary>
public class PocketPonyBase : MonoBehaviour
{
    #region Constants
    private const string RAINBOW_SHADER_OFFSET_PROPERTY = "_StartOffset";
    #endregion

    #region Members
    protected PocketPonyData m_PonyData;
    protected PocketPonyProgression m_Progression;

    private int m_Health;
    private int m_Power;
    private int m_NbOfProjectiles;
    #endregion

    #region Properties
    public bool Exists { get { return m_PonyData != null; } }
    public ePocketPonyId PonyId { get { return m_PonyData.PonyId; } }
    public eElementId Element { get { return m_PonyData.Element; } }
    public ePocketPonyRarity Rarity { get { return m_PonyData.Rarity; } }

    public virtual int Health { get { return m_Health; } }
    public virtual int Power { get { return m_Power; } }
    public virtual int NbOfProjectiles { get { return m_NbOfProjectiles; } }
    #endregion

    #region Public Methods
    /// <summary>
    /// Sets the pony: its data, its progression and the stats of its level. An unknown pony leaves it
    /// not existing.
    /// </summary>
    public virtual void Initialize(ePocketPonyId ponyId)
    {
        m_PonyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyId);
        if (m_PonyData == null)
        {
            m_Progression = null;
            return;
        }

        m_Progression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyId);
        ApplyProgression(m_Progression);
    }

    /// <summary>
    /// Gives the renderer a rainbow copy of the template, made once with a random start offset so rainbow
    /// ponies shimmer out of step, and keeps the renderer's sprite texture on it. (PonyController calls it
    /// here until PocketPony, which holds the same helper with per-pony tuning, is built.)
    /// </summary>
    public static void ApplyRainbowShader(ePocketPonyId ponyId, Renderer ponyRenderer, Material rainbowTemplate, ref Material rainbowCopy)
    {
        if (ponyRenderer != null && rainbowTemplate != null)
        {
            if (rainbowCopy == null)
            {
                rainbowCopy = new Material(rainbowTemplate);
                rainbowCopy.SetFloat(RAINBOW_SHADER_OFFSET_PROPERTY, Random.Range(0.0f, 1.0f));
            }

            rainbowCopy.mainTexture = ponyRenderer.sharedMaterial.mainTexture;
            ponyRenderer.sharedMaterial = rainbowCopy;
        }
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// The stats at the progression's level: the data's, plus the gains of every level of the rarity up to
    /// that one.
    /// </summary>
    protected virtual void ApplyProgression(PocketPonyProgression progression)
    {
        m_Health = m_PonyData.HP;
        m_Power = m_PonyData.Power;
        m_NbOfProjectiles = m_PonyData.NumberOfProjectiles;

        IList<PocketPonyLevelProgression> levels = Singleton<PocketPonyLevellingManager>.Instance.GetPonyOrderedLevelling(Rarity);
        for (int i = 0; i < levels.Count && levels[i].Level <= progression.Level; ++i)
        {
            m_Health += levels[i].AddedHealth;
            m_Power += levels[i].AddedPower;
            m_NbOfProjectiles += levels[i].AddedProjectiles;
        }
    }
    #endregion
}
