using System;
using System.Collections.Generic;
using UnityCommon.Tools;
using UnityEngine;
using PocketPonies.Utilities;

/// <summary>
/// A pony's XP bar: its level, the XP earned within the level over the level's span, whether the pony
/// earns double XP or is at its top level, tinted to the pony's element. A locked pony's bar shows its
/// lock instead of its fill.
/// </summary>
public class XPBar : ProgressBar
{
    [SerializeField]
    private BoundedText m_LevelText;

    [SerializeField]
    private GameObject m_DoubleXPIcon;

    [SerializeField]
    private GameObject m_MaxLevelLabel;

    [SerializeField]
    private GameObject m_LockVisual;

    [SerializeField]
    private Pulse m_Pulse;

    [SerializeField]
    private ParticleSystem m_LevelUpGlow;

    /// <summary>
    /// The sprites tinted to the element (those tagged "Element"; the others take the neutral ramp).
    /// </summary>
    [SerializeField]
    private List<AlriLix> m_RampedSprites = new List<AlriLix>();

    public Pulse Pulse { get { return m_Pulse; } }

    public ParticleSystem LevelUpGlow { get { return m_LevelUpGlow; } }

    public void Initialize(int level, bool earnsDoubleXP, bool isMaxLevel, int levelXP, Action onTargetReached)
    {
        m_LevelText.UpdateText(level.ToString());
        if (m_DoubleXPIcon != null)
        {
            m_DoubleXPIcon.SetActive(earnsDoubleXP);
        }
        if (m_MaxLevelLabel != null)
        {
            m_MaxLevelLabel.SetActive(isMaxLevel);
        }

        Initialize(levelXP, onTargetReached);
    }

    /// <summary>
    /// Shows the level and the double XP mark as given (as they were before a progression changed).
    /// </summary>
    public void RefreshInstance(int level, bool earnsDoubleXP)
    {
        m_LevelText.UpdateText(level.ToString());
        if (m_DoubleXPIcon != null)
        {
            m_DoubleXPIcon.SetActive(earnsDoubleXP);
        }
    }

    /// <summary>
    /// Shows the double XP mark, then calls back.
    /// </summary>
    public void StartDoubleXPReveal(Action onDone)
    {
        if (m_DoubleXPIcon != null)
        {
            m_DoubleXPIcon.SetActive(true);
        }
        onDone();
    }

    /// <summary>
    /// The ramped sprites take the shared ramped copy of their material (made the first time a bar meets
    /// the material) and the element's colour.
    /// </summary>
    public void UpdateColour(eElementId element, Dictionary<Material, Material> sharedMaterials)
    {
        for (int i = 0; i < m_RampedSprites.Count; i++)
        {
            Renderer renderer = m_RampedSprites[i].MeshRenderer;
            if (!sharedMaterials.ContainsValue(renderer.sharedMaterial))
            {
                if (!sharedMaterials.ContainsKey(renderer.sharedMaterial))
                {
                    sharedMaterials.Add(renderer.sharedMaterial, ColourRamping.CreateMaterial(renderer.sharedMaterial));
                }
                renderer.sharedMaterial = sharedMaterials[renderer.sharedMaterial];
            }
            ColourRamping.SetSpriteElementColour(m_RampedSprites[i], element);
        }
    }

    public void SetLockState(bool isLocked)
    {
        m_Centre.gameObject.SetActive(!isLocked);
        if (m_LockVisual != null)
        {
            m_LockVisual.SetActive(isLocked);
        }
    }
}
