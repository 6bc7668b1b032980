using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Utilities;

/// <summary>
/// A pony on show (a backup panel, the prep shelves, the stats page, an upsell): a PocketPony shown as
/// owned or locked. A locked pony is a dark silhouette with a lock (no lock while it is offered) and its
/// XP bar locked.
/// </summary>
public class DisplayPony : PocketPony
{
    private static readonly Color LOCKED_COLOUR = Color.black;

    [Header("Lock")]
    [SerializeField]
    private GameObject m_LockIcon;

    [Header("Upsell")]
    [SerializeField]
    private GameObject m_GodRays;
    [SerializeField]
    private LocalizedText m_UpsellText;

    protected bool m_IsUnlocked;

    public bool IsUnlocked
    {
        get { return m_IsUnlocked; }
    }

    public override void Initialize(ePocketPonyId ponyId, Dictionary<Material, Material> sharedMaterials)
    {
        base.Initialize(ponyId, sharedMaterials);

        if (StoreUtilities.IsPonyUnlocked(ponyId))
        {
            UnlockPony();
        }
        else
        {
            LockPony();
        }
    }

    public virtual void LockPony()
    {
        m_IsUnlocked = false;
        ToggleLockVisual(true, false);
        ToggleXPBarLock(true);
    }

    public virtual void UnlockPony()
    {
        m_IsUnlocked = true;
        ToggleLockVisual(false, false);
        ToggleXPBarLock(false);
    }

    /// <summary>
    /// Shows the pony as a locked silhouette or as itself; an offered pony shows no lock.
    /// </summary>
    public void ToggleLockVisual(bool isLocked, bool isOffered)
    {
        if (m_PonySprite != null)
        {
            m_PonySprite.color = isLocked ? LOCKED_COLOUR : Color.white;
        }

        if (m_LockIcon != null)
        {
            m_LockIcon.SetActive(isLocked && !isOffered);
        }
    }

    /// <summary>
    /// The rays behind a pony on offer.
    /// </summary>
    public void ToggleGodRays(bool isShown)
    {
        if (m_GodRays != null)
        {
            m_GodRays.SetActive(isShown);
        }
    }

    /// <summary>
    /// The offer's badge text over the pony.
    /// </summary>
    protected void ToggleUpsellText(bool isShown)
    {
        if (m_UpsellText != null)
        {
            m_UpsellText.gameObject.SetActive(isShown);
            if (isShown)
            {
                m_UpsellText.UpdateText(UpsellUtilities.Instance.GetUpsellText());
            }
        }
    }

    protected virtual void ToggleXPBarLock(bool isLocked)
    {
        if (m_XPBar != null)
        {
            m_XPBar.SetLockState(isLocked);
        }
    }
}
