using System;
using System.Collections.Generic;
using PocketPonies.MysteryBoxes;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A diorama of the ponies screen (its ItemId the eSaddlebagDiorama): its ponies, each behind a
/// crystal while locked, and its chest, which opens the diorama's chest popup.
/// </summary>
public class PonyScrollDataItem : ScrollDataItem
{
    private const string GO_TO_CHEST_POPUP = "GO_TO_DIORAMA_CHEST_POPUP";

    [SerializeField]
    private List<DisplayPonyDiorama> m_Ponies;
    [SerializeField]
    private List<Renderer> m_Crystals;
    [SerializeField]
    private Transform m_ChestTransform;
    [SerializeField]
    private TimelineAnimationStarter m_CompletedTimeline;

    private UIButton m_ChestButton;

    public List<DisplayPonyDiorama> Ponies { get { return m_Ponies; } }

    public List<Renderer> Crystals { get { return m_Crystals; } }

    public Transform ChestTransform { get { return m_ChestTransform; } }

    private void OnDestroy()
    {
        UnregisterChestButtonCallback();
    }

    /// <summary>
    /// Sets the diorama's ponies up. In a pony reveal, a pony still to be revealed stays locked.
    /// </summary>
    public void Initialize(Dictionary<Material, Material> sharedMaterials, bool isStorePackReveal)
    {
        eSaddlebagDiorama diorama = (eSaddlebagDiorama)ItemId;
        List<ePocketPonyId> ponyIds = RainbowMode.IsEnabled(RainbowMode.eLocation.DIORAMA) ? PocketPonyDataManager.Instance.GetRainbowPoniesFromDiorama(diorama) : PocketPonyDataManager.Instance.GetPoniesFromDiorama(diorama);

        for (int i = 0; i < m_Ponies.Count && i < ponyIds.Count; i++)
        {
            m_Ponies[i].Initialize(ponyIds[i], sharedMaterials);
            if (isStorePackReveal && MysteryBoxRewardManager.Instance.HasReward(ponyIds[i]))
            {
                m_Ponies[i].LockPony();
            }
        }

        UpdateCrystals();
        RegisterChestButtonCallback();
    }

    /// <summary>
    /// Shows each pony as owned or locked again (as after a purchase or reveal).
    /// </summary>
    public void UpdatePonyVisuals(Dictionary<Material, Material> sharedMaterials)
    {
        for (int i = 0; i < m_Ponies.Count; i++)
        {
            if (m_Ponies[i].Exists)
            {
                m_Ponies[i].Initialize(m_Ponies[i].PonyId, sharedMaterials);
            }
        }

        UpdateCrystals();
    }

    /// <summary>
    /// Shows the purchase buttons of the locked ponies (which a pony hides until the reveal tutorial
    /// is seen).
    /// </summary>
    public void EnablePurchaseButtons()
    {
        for (int i = 0; i < m_Ponies.Count; i++)
        {
            if (m_Ponies[i].PurchaseButton != null && m_Ponies[i].Exists && !m_Ponies[i].IsUnlocked && m_Ponies[i].Rarity != ePocketPonyRarity.RAINBOW)
            {
                m_Ponies[i].PurchaseButton.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Plays the diorama's completion timeline, then calls back (at once when it has none).
    /// </summary>
    public void PlayCompletedTimeline(Action onDone)
    {
        if (m_CompletedTimeline != null)
        {
            m_CompletedTimeline.Play(onDone);
        }
        else if (onDone != null)
        {
            onDone();
        }
    }

    public void RegisterChestButtonCallback()
    {
        if (m_ChestTransform != null && m_ChestButton == null)
        {
            m_ChestButton = m_ChestTransform.GetComponent<UIButton>();
        }

        if (m_ChestButton != null)
        {
            m_ChestButton.ButtonFiredResponse -= OnChestButtonFired;
            m_ChestButton.ButtonFiredResponse += OnChestButtonFired;
        }
    }

    public void UnregisterChestButtonCallback()
    {
        if (m_ChestButton != null)
        {
            m_ChestButton.ButtonFiredResponse -= OnChestButtonFired;
        }
    }

    private void UpdateCrystals()
    {
        for (int i = 0; i < m_Crystals.Count && i < m_Ponies.Count; i++)
        {
            m_Crystals[i].gameObject.SetActive(!m_Ponies[i].IsUnlocked);
        }
    }

    private void OnChestButtonFired()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(DioramaChestPopupView.DIORAMA_KEY, ItemId);
        FlowManager.Instance.TriggerAction(GO_TO_CHEST_POPUP, parameters, null, LoadSceneMode.Additive);
    }
}
