using System;
using System.Collections.Generic;
using PocketPonies.Overworld.Utilities;
using PocketPonies.Utilities;
using UnityEngine;

/// <summary>
/// Handles the alignment of a store button & a bunch of store packs together
/// </summary>
public class PackGroupController : MonoBehaviour
{
    private const string ROW_ID = "ROW_{0}";

    [SerializeField]
    private GameObject m_PackTitle;

    [SerializeField]
    private GameObject m_RemoveForcedAdsText;

    [SerializeField]
    private float m_AdditionalPaddingFromTitle = 0f;

    [SerializeField]
    private List<SaddleBagStorePack> m_OrderedPacks = new List<SaddleBagStorePack>();
   
    private List<SaddleBagStorePack> m_ActivePacks = new List<SaddleBagStorePack>();

    [SerializeField]
    private float m_RowPadding = 25f;

    private Bounds m_TotalGroupBounds = new Bounds();

    private readonly Vector3 PACK_OFFSCREEN_POSITION = new Vector3(-2000f, 0, 0);

    private List<SaddleBagStorePack> m_BuilderList = new List<SaddleBagStorePack>();
    private List<Bounds> m_RowBounds = new List<Bounds>();
    private GameObject m_BuilderRow;
    private Bounds m_BuilderBounds;
    private int m_RowCount;

    private int m_ActivePackPurchasedIndex = -1;

    public Bounds GroupBounds
    {
        get
        {
            return m_TotalGroupBounds;
        }
    }

    public SaddleBagStorePack PackType
    {
        // The group's type is its first ordered pack, so the list must not be empty.
        get
        {
            return m_OrderedPacks[0];
        }
    }

    #region Unity Methods
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(m_TotalGroupBounds.center, m_TotalGroupBounds.size);

        Gizmos.color = Color.red;
        for (int i = 0; i < m_RowBounds.Count; i++)
        {
            Gizmos.DrawWireCube(transform.position + m_RowBounds[i].center, m_RowBounds[i].size);
        }
    }
    #endregion

    #region Public Methods

    public void Initialize()
    {
        // Initialize bounds to zero always.
        m_TotalGroupBounds = new Bounds();

        m_RowBounds.Clear();
        m_BuilderList.Clear();

        // Move pack title to be just under the bounds of the StoreButton,
        // with an offset defined by the coder.
        if (m_PackTitle != null)
        {
            RefreshPackTitle();

            // Initialize the bounds with the title so that it's size is respected.
            m_TotalGroupBounds = OverworldUtilities.GetRendererBounds(m_PackTitle);

            Vector3 offset = Vector3.zero;
            // Hangs the title so its top edge sits at the group origin.
            offset.y = -m_TotalGroupBounds.extents.y;
            m_PackTitle.transform.localPosition = offset;

            // Fix total bounds center point to line with the title
            // along the +X axis.
            m_TotalGroupBounds.center = m_PackTitle.transform.position;
        }

        // Packs from the previous build stay under their old rows. Moving them off-screen hides
        // any that are not shown this time.
        foreach (SaddleBagStorePack pack in m_ActivePacks)
        {
            pack.transform.position = PACK_OFFSCREEN_POSITION;
        }

        m_ActivePacks.Clear();

        // Starts at 1 and is increased per built row, so a value of 1 after building means no pack
        // was shown.
        m_RowCount = 1;
        int packDepth = 0;

        for (int i = 0; i < m_OrderedPacks.Count; i++)
        {
            // We don't want to show the packs depending on current parameters
            // so we skip them in the ordered packs.
            if (!m_OrderedPacks[i].IsShowingPack())
            {
                continue;
            }

            // We are going to iterate through all the different pack types and
            // show them based by mod 3.  If we reach the mod of 3 and we don't
            // navigate away, we end and build that row.
            m_ActivePacks.Add(m_OrderedPacks[i]);

            // Rows hold at most 3 size units. For example, sizes 2 then 2 put each pack in its own
            // row, while 1, 1, 1 share one row.
            if (m_OrderedPacks[i].PackSize + packDepth > 3)
            {
                BuildPackRow();

                packDepth = 0;
            }

            // We want to iterate over packs by their size, if adding that pack makes it
            // break, we do an extra build step and reset the offsets.
            packDepth += m_OrderedPacks[i].PackSize;

            // Add the pack to the list being aligned
            m_BuilderList.Add(m_OrderedPacks[i]);
        }

        // Assume that we break at the mod of 3 on the last set of packs, otherwise this
        // will utilize the existing depth of prevBuilder to add back
        // in the centered column.
        BuildPackRow();

        // There are no rows built, we shouldn't be drawing this entire group.
        if (m_RowCount <= 1)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the position of the group and puts the pack title bounds set with the
    /// reference to the new value.
    /// </summary>
    /// <param name="localPosition"></param>
    public void SetPackPosition(Vector3 localPosition)
    {
        // Reposition the pack & fix the bounds
        transform.localPosition = localPosition;
        // The bounds move by the same amount as the group, so the scroller can stack on them.
        m_TotalGroupBounds.center += localPosition;
    }

    public bool TryPurchasePack(string productId)
    {
        for (int i = 0; i < m_ActivePacks.Count; i++)
        {
            // Matches the store product ID against active packs only, so a hidden pack cannot
            // receive the purchase.
            if (m_ActivePacks[i].PackName.CompareTo(productId) == 0)
            {
                // The index refers to m_ActivePacks, so it is valid only until the next Initialize
                // rebuilds that list.
                m_ActivePackPurchasedIndex = i;
                return true;
            }
        }

        return false;
    }

    public void PurchasePack()
    {
        if (m_ActivePackPurchasedIndex != -1)
        {
            m_ActivePacks[m_ActivePackPurchasedIndex].PurchasePack();
            // Reset the ID
            m_ActivePackPurchasedIndex = -1;
        }
    }

    public void OnPurchaseRefresh()
    {
        for (int i = 0; i < m_ActivePacks.Count; i++)
        {
            // We don't need to update the Pony packs because IAP Packs
            // aren't viewable in the Ponies tab.
            m_ActivePacks[i].OnPurchaseRefresh();
        }
    }

    public bool ContainsPack(string packName)
    {
        for (int i = 0; i < m_ActivePacks.Count; i++)
        {
            if (m_ActivePacks[i].PackName == packName)
                return true;
        }

        return false;
    }

    public void DisablePurchaseAgeGates()
    {
        // Disable any age gates that may have popped because we came back from the Settings without PIN in hand
        for (int i = 0; i < m_OrderedPacks.Count; i++)
        {
            m_OrderedPacks[i].DisableAgeGate();
        }
    }

    #endregion

    #region Private Methods

    private void RefreshPackTitle()
    {
        // Refresh their text
        LocalizedText[] packTitleTexts = m_PackTitle.GetComponentsInChildren<LocalizedText>();
        for (int i = 0; i < packTitleTexts.Length; i++)
        {
            packTitleTexts[i].RefreshText();
        }

        // Disable text saying that ads are removed if the player is paid.
        if (StoreUtilities.IsPaidUser())
        {
            DisableForcedAdsMessage();
        }

        // Realign everything to the new bounds of the text.
        AlignToRenderer[] packTitles = m_PackTitle.GetComponentsInChildren<AlignToRenderer>();
        for (int i = 0; i < packTitles.Length; i++)
        {
            packTitles[i].Realign();
        }
    }

    private void BuildPackRow()
    {
        // Don't bother aligning an empty row.
        if (m_BuilderList.Count == 0)
        {
            return;
        }

        // Build, align, and parent the objects to a parent
        m_BuilderRow = new GameObject(string.Format(m_RowCount.ToString("D2")));
        m_BuilderRow.transform.parent = transform;

        Bounds packBounds;
        Vector3 offset = Vector3.zero;
        bool shouldReenableInAppDiscountTag = false;
        bool shouldReenableCurrencyDiscountTag = false;

        ParentToCurrentRow(m_BuilderList[0].transform);

        // Sale tags are switched off before measuring so that their renderers do not widen the
        // row. They are restored once the pack is placed.
        if (m_BuilderList[0].BuyButton != null)
        {
            // Disble the discount tag
            shouldReenableInAppDiscountTag = m_BuilderList[0].BuyButton.DiscountTag.activeSelf;
            ToggleInAppStorePackSaleTags(0, false);
        }
        else
        {
            shouldReenableCurrencyDiscountTag = m_BuilderList[0].IsDiscountActive;
            ToggleCurrencyPackSaleTags(0, false);
        }
        
        m_BuilderBounds = packBounds = OverworldUtilities.GetRendererBounds(m_BuilderList[0].gameObject);

        // The only thing this should be used for here is the X's extents so reposition
        // the store button to the left and save out the new reference.
        offset.x = packBounds.extents.x;
        m_BuilderList[0].transform.localPosition = offset;

        m_BuilderBounds.center += offset;

        if (shouldReenableInAppDiscountTag)
        {
            ToggleInAppStorePackSaleTags(0, shouldReenableInAppDiscountTag);
            m_BuilderList[0].BuyButton.UpdateVisual();
        }
        else if (shouldReenableCurrencyDiscountTag)
        {
            ToggleCurrencyPackSaleTags(0, shouldReenableCurrencyDiscountTag);
        }

        // Set the default padding to the first objects value to expedite the offset on
        // the second iteration.
        Vector3 previousPadding = Vector3.zero;

        for (int i = 1; i < m_BuilderList.Count; i++)
        {
            shouldReenableInAppDiscountTag = false;
            shouldReenableCurrencyDiscountTag = false;

            // Get the previous pack's padding for an additional offset
            previousPadding = m_BuilderList[i - 1].Padding;

            // Align the pack
            ParentToCurrentRow(m_BuilderList[i].transform);

            if (m_BuilderList[i].BuyButton != null)
            {
                // Disable the discount tag
                shouldReenableInAppDiscountTag = m_BuilderList[i].BuyButton.DiscountTag.activeSelf;
                ToggleInAppStorePackSaleTags(i, false);
            }
            else
            {
                shouldReenableCurrencyDiscountTag = m_BuilderList[i].IsDiscountActive;
                ToggleCurrencyPackSaleTags(i, false);
            }

            packBounds = OverworldUtilities.GetRendererBounds(m_BuilderList[i].gameObject);

            // Offset by the store button
            offset.x = m_BuilderBounds.center.x + m_BuilderBounds.extents.x;

            // Offset by the building pony store pack
            offset.x += packBounds.extents.x + m_BuilderList[i].Padding.x + previousPadding.x;

            // Position the store button & reference new bounds
            m_BuilderList[i].transform.localPosition = offset;
            packBounds.center += offset;

            m_BuilderBounds.Encapsulate(packBounds);

            if (shouldReenableInAppDiscountTag)
            {
                ToggleInAppStorePackSaleTags(i, shouldReenableInAppDiscountTag);
                m_BuilderList[i].BuyButton.UpdateVisual();
            }
            else if (shouldReenableCurrencyDiscountTag)
            {
                ToggleCurrencyPackSaleTags(i, shouldReenableCurrencyDiscountTag);
            }
        }

        // Centers the row horizontally. Vertically, the row goes below the group's current bottom,
        // leaving twice the row padding. For example, a bottom of -80, row extents of 60 and
        // padding 25 give y = -190.
        offset.x = -m_BuilderBounds.extents.x;
        offset.y = m_TotalGroupBounds.center.y - m_TotalGroupBounds.extents.y;
        offset.y -= m_BuilderBounds.extents.y + (m_RowPadding * 2f);
        // The extra gap applies only to the first row, and only while the ads-removed text is
        // visible.
        if (m_RowBounds.Count == 0 && m_RemoveForcedAdsText != null && m_RemoveForcedAdsText.activeSelf)
        {
            offset.y -= m_AdditionalPaddingFromTitle;
        }
        m_BuilderRow.transform.localPosition = offset;
        // Offset the builder bounds with that offset
        m_BuilderBounds.center += offset;

        m_TotalGroupBounds.Encapsulate(m_BuilderBounds);

        m_RowCount++;
            
        // Clean up
        m_BuilderRow = null;
        m_BuilderList.Clear();

        m_RowBounds.Add(m_BuilderBounds);
    }

    private void ParentToCurrentRow(Transform obj)
    {
        // Resetting the local transform makes every measured bound relative to the row.
        obj.parent = m_BuilderRow.transform;
        obj.localPosition = Vector3.zero;
        obj.localRotation = Quaternion.identity;
        obj.localScale = Vector3.one;
    }

    private void ToggleInAppStorePackSaleTags(int index, bool active)
    {
        m_BuilderList[index].BuyButton.DiscountTag.SetActive(active);
        m_BuilderList[index].BuyButton.OriginalPriceText.gameObject.SetActive(active);
    }

    private void ToggleCurrencyPackSaleTags(int index, bool active)
    {
        m_BuilderList[index].ToggleDiscountTags(active);
    }

    private void DisableForcedAdsMessage() {
        if ( m_RemoveForcedAdsText != null ) {
            m_RemoveForcedAdsText.SetActive(false);
        }
    }
    #endregion
}
