/*
 * Lays out the store's pack groups in one vertical scroll list, scrolls to a requested pack type,
 * and carries purchases through to the matching pack. On load, RefreshScroller resets each group
 * to local zero, calls its Initialize, and stacks every group that stays active below the one
 * before it, building one bounds box that sizes the scroller's collider. It can then move the
 * scrolling object to a bits, gems or mystery box group named in the parameters. A store
 * PurchaseSucceeded event only records which group owns the product; that group's PurchasePack
 * runs on the next focus gain that follows the "DIALOG_PROMPT" view. Tally buttons and pack
 * redirect events set lerp endpoints and start m_ScrollTimer, which Update advances each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelraTia.AgeGates;
using TelraTia.DataTypes;
using TelraTia.Extensions;
using TelraTia.UBEX.Matching;
using TelraTia.UnityIAP;
using TelraTia.UnityIAP.Products;
using Code.Data;
using Code.DataModels.VisualAssets;
using Code.GUI.TopHUD;
using PocketPonies.Caches;
using PocketPonies.DataTypes;
using PocketPonies.MysteryBoxes;
using PocketPonies.Messaging;
using PocketPonies.Overworld;
using PocketPonies.Storage;
using PocketPonies.Utilities;
using PocketPonies.Views;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This view opens when the bit or gem currency tallies are pressed.
/// </summary>
public class SaddlebagStoreTabView : SaddlebagTabView
{
    /// <summary>
    /// Parameter keys: the first three pick the group to scroll to in RefreshScroller
    /// (GEM_STORE_KEY also in GainFocus), and the mystery box key's value names the box type.
    /// HIDE_MYSTERYBOXES makes layout skip mystery box groups.
    /// </summary>
    public const string BIT_STORE_KEY = "BIT_STORE_KEY";
    public const string GEM_STORE_KEY = "GEM_STORE_KEY";
    public const string MYSTERYBOX_STORE_KEY = "MYSTERYBOX_STORE_KEY";
    public const string HIDE_MYSTERYBOXES = "HIDE_MYSTERYBOXES";

    private const int UPSELL_PULSE_CYCLES = 2;
    private const float UPSELL_DELAY_BETWEEN_CYCLES = 2f;

    [Header("Pack Groups")]
    [SerializeField]
    private List<PackGroupController> m_OrderedPackGroups = new List<PackGroupController>();

    /// <summary>
    /// The vertical gap between two stacked groups is twice this value, because EncapsulatePack
    /// subtracts m_GroupPadding * 2.
    /// </summary>
    [SerializeField]
    private float m_GroupPadding = 50f;
    /// <summary>
    /// Added after the bounds are scaled, so this buffer is not affected by the aspect scaler.
    /// </summary>
    [SerializeField]
    private Vector3 m_BoundsBuffer = new Vector3(0, 100f, 0);

    [Header("Scrollable Components")]
    [SerializeField]
    private ExtendedScrollableView m_Scroller;
    [SerializeField]
    private BoxCollider m_Collider;
    [SerializeField]
    private ScaleByDeviceAspect m_Scaler;

    /// <summary>
    /// Union of the bounds of every group placed by EncapsulatePack. UpdateScroller uses it to size
    /// and center the collider.
    /// </summary>
    private Bounds m_ScrollerBounds = new Bounds();
    /// <summary>
    /// Position of the scrolling object just after layout and snap to begin. Scroll targets are
    /// found by how far a group has moved from this reference.
    /// </summary>
    private Vector3 m_ScrollerStartPosition;
    /// <summary>
    /// Index into m_OrderedPackGroups of the group scrolled to on load, or -1. OnNotify sets it
    /// back to -1 on the first drag.
    /// </summary>
    private int m_RedirectIndex = -1;
    /// <summary>
    /// Taken from GainFocus parameters, then triggered with false once on the next focus gain and
    /// cleared.
    /// </summary>
    private CallbackWrapper m_PurchaseCallback;
    private List<UIButton> m_ScrollerButtons = new List<UIButton>();
    /// <summary>
    /// Group index recorded by BuyPack, used and reset to -1 in OnFocusGain when returning from
    /// "DIALOG_PROMPT".
    /// </summary>
    private int m_PurchasedPackIndex = -1;
    /// <summary>
    /// Start and end of the scroll lerp. Its factor is m_ScrollTimer.Ratio.
    /// </summary>
    private Vector3 m_ScrollerInitialPosition;
    private Vector3 m_ScrollTargetPosition;
    private Timer m_ScrollTimer = new Timer(0.5f, false);
    /// <summary>
    /// Kept from the load parameters and passed back by CloseView when leaving toward
    /// "OPEN_SADDLEBAG_PONIES".
    /// </summary>
    private ePocketPonyId m_LastViewedPonyId = ePocketPonyId.NONE;
    private bool m_WasPowerLevelling;

    [Header("MysteryBox Pack ColorRamping")]
    [SerializeField]
    private List<MysteryBoxStorePackVisuals> m_MysteryBoxPacks = new List<MysteryBoxStorePackVisuals>();

    /// <summary>
    /// Filled by each MysteryBoxStorePackVisuals.Initialize, keyed by material, so later visuals
    /// reuse a material already in the dictionary. All four are cleared in OnDestroy.
    /// </summary>
    private Dictionary<Material, Material> m_MysteryBoxSharedMaterialBG = new Dictionary<Material, Material>();
    private Dictionary<Material, Material> m_MysteryBoxSharedMaterialBanner = new Dictionary<Material, Material>();
    private Dictionary<Material, Material> m_MysteryBoxSharedMaterialSpotlights = new Dictionary<Material, Material>();
    private Dictionary<Material, Material> m_MysteryBoxSharedMaterialMultiply = new Dictionary<Material, Material>();

    #region Unity Methods
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(m_ScrollerBounds.center, m_ScrollerBounds.size);
    }

    /// <summary>
    /// While the timer runs, it is advanced first so that ScrollToTarget lerps with this frame's
    /// ratio.
    /// </summary>
    protected void Update()
    {
        if (m_ScrollTimer.IsStarted)
        {
            m_ScrollTimer.Update();
            ScrollToTarget();
        }
    }

    #region Overridden MonoBehaviour Methods

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_MysteryBoxSharedMaterialBG != null) {
            m_MysteryBoxSharedMaterialBG.Clear();
        }

        if (m_MysteryBoxSharedMaterialBanner != null) {
            m_MysteryBoxSharedMaterialBanner.Clear();
        }

        if (m_MysteryBoxSharedMaterialSpotlights != null) {
            m_MysteryBoxSharedMaterialSpotlights.Clear();
        }

        if (m_MysteryBoxSharedMaterialMultiply != null) {
            m_MysteryBoxSharedMaterialMultiply.Clear();
        }
    }

    #endregion // Overridden MonoBehaviour Methods
    #endregion // Unity Methods

    #region Controller Methods
    #region Initiation and Tear Down

    /// <summary>
    /// Layout runs before the buttons are collected, so GetComponentsInChildren finds the packs
    /// after they are parented into rows. Each button's down, up and fire events refresh the
    /// scroller. OnViewClosed removes these handlers.
    /// </summary>
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        RefreshScroller(parameters);
        if (m_Scroller != null)
        {
            m_ScrollerButtons.AddRange(m_Scroller.GetComponentsInChildren<UIButton>());
        }
        for (int i = 0; i < m_ScrollerButtons.Count; i++)
        {
            m_ScrollerButtons[i].ButtonDownResponse += OnButtonSwitchedSprite;
            m_ScrollerButtons[i].ButtonUpResponse += OnButtonSwitchedSprite;
            m_ScrollerButtons[i].ButtonFiredResponse += OnButtonSwitchedSprite;
        }

        // Only records the owning group here. The purchase itself is applied in OnFocusGain.
        TelraTia.UnityIAP.Store.Instance.PurchaseSucceeded += BuyPack;

        // Once the lerp ends, the scroller validates its end position, so a target outside its
        // limits is corrected.
        m_ScrollTimer.m_OnDone = () =>
        {
            m_Scroller.ValidateEndPosition();
        };

        if (FlowManager.Instance.LastActiveViewKey == "SETTINGS")
        {
            // Disable any age gates that may have popped because we came back from the Settings without PIN in hand
            for (int i = 0; i < m_OrderedPackGroups.Count; i++)
            {
                m_OrderedPackGroups[i].DisablePurchaseAgeGates();
            }
        }

        // Tally taps scroll to the bits or gems group. CloseView unsubscribes both handlers.
        SingletonComponent<TopHUDController>.Instance.BitTallyButtonFiredResponse += SetBitsTargetScrollPosition;
        SingletonComponent<TopHUDController>.Instance.GemTallyButtonFiredResponse += SetGemsTargetScrollPosition;

        Telemetry.StoreEntry(FlowManager.Instance.SaddlebagFromView.EnumToAssetName());

        // Setup the visuals shared material for each type.  If the type is already in
        // the dictionary we will use the existing material.
        foreach (MysteryBoxStorePackVisuals item in m_MysteryBoxPacks) {
            // Passed by ref so each item can add its materials to the shared dictionaries for the
            // items after it.
            item.Initialize(ref m_MysteryBoxSharedMaterialBG,
                            ref m_MysteryBoxSharedMaterialBanner,
                            ref m_MysteryBoxSharedMaterialSpotlights,
                            ref m_MysteryBoxSharedMaterialMultiply);
        }

        if (parameters.ContainsKey("LAST_VIEWED_PONY_ID_KEY")) {
            m_LastViewedPonyId = (ePocketPonyId)m_Parameters["LAST_VIEWED_PONY_ID_KEY"];
        }

        if (parameters.ContainsKey("OPEN_LEVEL_UP_VIEW")) {
            m_WasPowerLevelling = true;
        }
    }

    protected override void StartOpeningSequence()
    {
        // The bottom HUD is hidden unless PARAM_RESTRICT_BOTTOM_HUD is present. The base opening
        // sequence starts only as the transition screen's callback.
        if (m_Parameters.ContainsKey(PARAM_RESTRICT_BOTTOM_HUD) == false)
        {
            // The Bottom HUD is restricted on the store view.
            SingletonComponent<BottomHUDController>.Instance.Hide();
        }

        SingletonComponent<SceneTransitionManager>.Instance.ShowScreen(base.StartOpeningSequence);
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        if (!SaveManager.Instance.HasSeenLastNpcDialogFTUX)
        {
            SingletonComponent<HintManager>.Instance.PlayRippleHint("DIORAMA_PONY_REVEAL_HINT", SingletonComponent<TopHUDController>.Instance.BackButtonPosition);
        }
    }

    protected override void StartFocusGainingSequence()
    {
        // A failed age gate result skips the transition screen and gains focus at once. Any other
        // result waits for ShowScreen.
        if (m_Parameters.ContainsKey(PARAM_RESULT) && ((AgeGate.eResult)m_Parameters[PARAM_RESULT]) == AgeGate.eResult.FAILED)
        {
            base.StartFocusGainingSequence();
        }
        else
        {
            SingletonComponent<SceneTransitionManager>.Instance.ShowScreen(base.StartFocusGainingSequence);
        }
    }

    /// <summary>
    /// With GEM_STORE_KEY, the target is the current scroll position minus the first gem group's
    /// offset from m_ScrollerStartPosition. For example, a start of y 0 and a group at y -800 give
    /// a target of y 800, which lifts the group to the start height.
    /// </summary>
    public override void GainFocus(Dictionary<string, object> parameters)
    {
        if (parameters.ContainsKey("PURCHASE_CALLBACK"))
        {
            m_PurchaseCallback = (CallbackWrapper)parameters["PURCHASE_CALLBACK"];
        }

        if (parameters.ContainsKey(GEM_STORE_KEY))
        {
            foreach (PackGroupController packGroup in m_OrderedPackGroups)
            {
                if (packGroup.PackType is GemStorePack)
                {
                    m_ScrollTargetPosition = m_Scroller.m_ScrollingObject.transform.position - (packGroup.transform.position - m_ScrollerStartPosition);
                    break;
                }
            }

            m_ScrollerInitialPosition = m_Scroller.m_ScrollingObject.transform.position;
            m_ScrollTimer.Start();
        }

        base.GainFocus(parameters);
    }

    /// <summary>
    /// Order matters here: the purchase callback fires first, then either the pending purchase is
    /// applied or a failed age gate goes back. RefreshPacks runs after both, so a purchase just
    /// applied shows on the packs.
    /// </summary>
    protected override void OnFocusGain()
    {
        base.OnFocusGain();

        if (m_PurchaseCallback != null)
        {
            m_PurchaseCallback.Trigger(false);
            m_PurchaseCallback = null;
        }

        if (string.Compare(FlowManager.Instance.LastActiveViewKey, "DIALOG_PROMPT") == 0
            && m_PurchasedPackIndex != -1)
        {
            // The group uses the pack index that its own TryPurchasePack stored earlier.
            m_OrderedPackGroups[m_PurchasedPackIndex].PurchasePack();
            m_PurchasedPackIndex = -1;
        }
        else if (m_Parameters.ContainsKey("RESULT") && ((AgeGate.eResult)m_Parameters["RESULT"]) == AgeGate.eResult.FAILED)
        {
            FlowManager.Instance.TriggerAction(SingletonComponent<TopHUDController>.Instance.CurrentBackButtonAction, null, null, LoadSceneMode.Additive);
        }

        RefreshPacks();

        if (string.Compare(FlowManager.Instance.LastActiveViewKey, "PURCHASE_CONFIRMATION_POPUP") == 0)
        {
            // Leaving a Floater window on the purchase confirmation will turn off
            // the Top HUD & Bottom HUD, so we turn it back on here if the previous
            // scene is a Floater.
            SingletonComponent<TopHUDController>.Instance.ToggleButtons(true);

            // We are going to disable the second notification on the BACK button since
            // we aren't actually leaving this view.
            SingletonComponent<TopHUDController>.Instance.RefreshBackButtonAction(m_BackButtonActionKey);
        }
    }

    /// <summary>
    /// When the last action opens the ponies tab, the pony id is handed on, and so is the level-up
    /// flag if it was set on load.
    /// </summary>
    public override void CloseView(Dictionary<string, object> parameters)
    {
        // Dismiss the LastNPCFTUX hint
        if (!SaveManager.Instance.HasSeenLastNpcDialogFTUX)
        {
            SingletonComponent<HintManager>.Instance.StopHint("DIORAMA_PONY_REVEAL_HINT");
        }

        if (string.Compare(FlowManager.Instance.LastUsedActionKey, "OPEN_SADDLEBAG_PONIES") == 0
            && m_LastViewedPonyId != ePocketPonyId.NONE)
        {
            parameters.Add("LAST_VIEWED_PONY_ID_KEY", m_LastViewedPonyId);
            if (m_WasPowerLevelling == true) {
                parameters.Add("OPEN_LEVEL_UP_VIEW", "OPEN_LEVEL_UP_VIEW");
            }
        }

        SingletonComponent<TopHUDController>.Instance.BitTallyButtonFiredResponse -= SetBitsTargetScrollPosition;
        SingletonComponent<TopHUDController>.Instance.GemTallyButtonFiredResponse -= SetGemsTargetScrollPosition;

        base.CloseView(parameters);
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        for (int i = 0; i < m_ScrollerButtons.Count; i++)
        {
            m_ScrollerButtons[i].ButtonDownResponse -= OnButtonSwitchedSprite;
            m_ScrollerButtons[i].ButtonUpResponse -= OnButtonSwitchedSprite;
            m_ScrollerButtons[i].ButtonFiredResponse -= OnButtonSwitchedSprite;
        }

        TelraTia.UnityIAP.Store.Instance.PurchaseSucceeded -= BuyPack;
    }
    #endregion // Initiation and Tear Down

    #region Control Methods

    /// <summary>
    /// Collider size is the bounds size scaled by the scaler plus the buffer. For example, size
    /// (1000, 3000, 0) at scale (0.8, 0.8, 1) with buffer (0, 100, 0) gives (800, 2500, 0).
    /// snapToTop false keeps the current scroll position.
    /// </summary>
    private void UpdateScroller(bool snapToTop = true)
    {
        if (m_Collider != null)
        {
            m_Collider.size = Vector3.Scale(m_ScrollerBounds.size, m_Scaler.transform.localScale) + m_BoundsBuffer;
            m_Collider.center = Vector3.Scale(m_ScrollerBounds.center, m_Scaler.transform.localScale);
        }

        if (m_Scroller != null)
        {
            if (snapToTop)
            {
                m_Scroller.RefreshAndSnapToBegin();
            }
            else
            {
                m_Scroller.Refresh();
            }
        }
    }

    /// <summary>
    /// Refreshes the scroller whenever a button in it is pressed, released or fired.
    /// </summary>
    private void OnButtonSwitchedSprite()
    {
        if (m_Scroller != null)
        {
            m_Scroller.Refresh();
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Stops at the first group whose active packs include the product id. If no group matches,
    /// m_PurchasedPackIndex keeps its previous value.
    /// </summary>
    private void BuyPack(StoreProduct product)
    {
        for (int i = 0; i < m_OrderedPackGroups.Count; i++)
        {
            if (m_OrderedPackGroups[i].TryPurchasePack(product.ID))
            {
                m_PurchasedPackIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// The first placed group sets the bounds as they are. Each later group goes below the current
    /// bottom, minus twice the group padding. Example: center y -300 with extents y 400 gives a
    /// bottom of -700, and padding 50 gives offset y -800. Only offset.y is written, so x stays at
    /// the caller's value.
    /// </summary>
    private void EncapsulatePack(PackGroupController pack, ref Vector3 offset, ref bool isInitialized)
    {
        if (!isInitialized)
        {
            m_ScrollerBounds = pack.GroupBounds;
            isInitialized = true;
        }
        else
        {
            // Offset on the pack and
            offset.y = m_ScrollerBounds.center.y - m_ScrollerBounds.extents.y;
            offset.y -= m_GroupPadding * 2;

            pack.SetPackPosition(offset);

            m_ScrollerBounds.Encapsulate(pack.GroupBounds);
        }
    }

    /// <summary>
    /// Calls OnPurchaseRefresh on every group, including groups that Initialize deactivated.
    /// </summary>
    private void RefreshPacks()
    {
        for (int i = 0; i < m_OrderedPackGroups.Count; i++)
        {
            // We don't need to update the Pony packs because IAP Packs
            // aren't viewable in the Ponies tab.
            m_OrderedPackGroups[i].OnPurchaseRefresh();
        }
    }

    private void ScrollToTarget()
    {
        m_Scroller.m_ScrollingObject.transform.position = Vector3.Lerp(m_ScrollerInitialPosition, m_ScrollTargetPosition, m_ScrollTimer.Ratio);
    }

    /// <summary>
    /// The scale and scroll position are reset first so that all bounds are measured unscaled and
    /// from the origin. Each group is moved to local zero before Initialize, because
    /// SetPackPosition later adds its offset onto bounds measured there. Hidden mystery box groups
    /// are neither initialized nor moved. Groups that Initialize deactivates are left out of the
    /// stack.
    /// </summary>
    private void RefreshScroller(Dictionary<string, object> parameters)
    {
        // Return the Scroller to the default position to simplify boundary placement.
        m_Scaler.transform.localScale = Vector3.one;
        m_ScrollerBounds = new Bounds();

        Vector3 packOffset = Vector3.zero;
        float redirectOffset = 0f;

        bool isInitialized = false;
        m_Scroller.m_ScrollingObject.transform.localPosition = Vector3.zero;

        for (int i = 0; i < m_OrderedPackGroups.Count; i++)
        {
            if (parameters.ContainsKey(HIDE_MYSTERYBOXES) &&
                m_OrderedPackGroups[i].PackType is PocketPonies.MysteryBoxes.MysteryBoxStorePack) {
                continue;
            }

            m_OrderedPackGroups[i].transform.localPosition = Vector3.zero;
            m_OrderedPackGroups[i].Initialize();

            if (m_OrderedPackGroups[i].gameObject.activeSelf)
            {
                EncapsulatePack(m_OrderedPackGroups[i], ref packOffset, ref isInitialized);
            }
        }

        // Make the scroller rect a bit bigger for the ratio.
        m_Scaler.Resize();
        // Snaps to the beginning before the start position is captured, so the redirect math
        // starts from the top of the list.
        UpdateScroller();

        // Capture the starting position to use for scrolling the redirect.
        m_ScrollerStartPosition = m_Scroller.m_ScrollingObject.transform.position;

        // FindIndex gives the first matching group or -1. If no redirect key is present, the index
        // keeps its earlier value.
        if (parameters.ContainsKey(BIT_STORE_KEY))
        {
            m_RedirectIndex = m_OrderedPackGroups.FindIndex(x => x.PackType is BitStorePack);
        }
        else if (parameters.ContainsKey(GEM_STORE_KEY))
        {
            // Find the pack group
            m_RedirectIndex = m_OrderedPackGroups.FindIndex(x => x.PackType is GemStorePack);
        }
        else if (parameters.ContainsKey(MYSTERYBOX_STORE_KEY))
        {
            // Always highlight and select the mysterybox pack being shown.
            m_RedirectIndex = m_OrderedPackGroups.FindIndex(x => x.PackType is MysteryBoxStorePack);

            if (m_RedirectIndex != -1)
            {
                eMysteryBoxType boxType = (eMysteryBoxType)parameters[MYSTERYBOX_STORE_KEY].ToString();
                MysteryBoxStorePack[] storePacks = m_OrderedPackGroups[m_RedirectIndex].gameObject.GetComponentsInChildren<MysteryBoxStorePack>();

                // Find the redirect object based on the type and get the depth offset of it.
                for (int k = 1; k < storePacks.Length; k++)
                {
                    MysteryBoxSingleStorePack storeBox = storePacks[k] as MysteryBoxSingleStorePack;
                    if (storeBox != null && storeBox.BoxType == boxType)
                    {
                        redirectOffset = (m_OrderedPackGroups[m_RedirectIndex].transform.position.y - storePacks[k - 1].transform.position.y);
                        break;
                    }
                }
            }
        }

        // Along y, the new position is twice the current y minus the group's y, plus
        // redirectOffset. Example: a current y of 0, a group at y -1200 and an offset of 150 give
        // y 1350, so the group rises to the scroller's start height and then 150 further.
        if (m_RedirectIndex != -1)
        {
            // Invert the Y since it's inverted on the deault values
            packOffset = m_Scroller.m_ScrollingObject.transform.position * 2;
            packOffset.y -= m_OrderedPackGroups[m_RedirectIndex].transform.position.y;
            packOffset.y += redirectOffset;

            m_Scroller.m_ScrollingObject.transform.position = packOffset;

            // Refreshes without snapping so the redirect position is kept, then validation clamps
            // it.
            UpdateScroller(false);
            m_Scroller.ValidateEndPosition();
        }
    }

    /// <summary>
    /// A tap during a running scroll is ignored. The timer only starts when the new target differs
    /// from the initial position, so a type with no active group starts no scroll unless older
    /// endpoints differ.
    /// </summary>
    private void SetBitsTargetScrollPosition()
    {
        // Don't interrupt scrolling.
        if (!m_ScrollTimer.IsStarted)
        {
            SetPackTargetScrollPosition(typeof(BitStorePack));
            if (m_ScrollerInitialPosition != m_ScrollTargetPosition)
            {
                m_ScrollTimer.Start();
            }
        }
    }

    private void SetGemsTargetScrollPosition()
    {
        // Don't interrupt scrolling.
        if (!m_ScrollTimer.IsStarted)
        {
            SetPackTargetScrollPosition(typeof(GemStorePack));
            if (m_ScrollerInitialPosition != m_ScrollTargetPosition)
            {
                m_ScrollTimer.Start();
            }
        }
    }

    /// <summary>
    /// Matches only active groups whose first pack has exactly this runtime type, so a subclass
    /// does not match here, unlike the is checks used elsewhere. The target is clamped by
    /// GetValidatedEndPosition.
    /// </summary>
    private void SetPackTargetScrollPosition(Type packType)
    {
        for (int i = 0; i < m_OrderedPackGroups.Count; i++)
        {
            if (m_OrderedPackGroups[i].gameObject.activeSelf && m_OrderedPackGroups[i].PackType.GetType() == packType)
            {
                m_ScrollerInitialPosition = m_Scroller.m_ScrollingObject.transform.position;
                m_ScrollTargetPosition = m_Scroller.GetValidatedEndPosition(m_Scroller.m_ScrollingObject.transform.position - (m_OrderedPackGroups[i].transform.position - m_ScrollerStartPosition));
                break;
            }
        }
    }
    #endregion

    #region Observer Methods

    /// <summary>
    /// A drag on the scroller stops the pulse on the redirect group's buy button once, then clears
    /// the index. From a pack, a viewed ad rebuilds the layout and scrolls to bits, a finished
    /// timed purchase rebuilds it without a redirect key, and the two redirect events start a
    /// scroll.
    /// </summary>
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        // Stop the button animation when we drag the scroller
        if (m_RedirectIndex != -1
            && subject is ExtendedScrollableView
            && args != null
            && (TouchPhase)args == TouchPhase.Moved
            && m_OrderedPackGroups[m_RedirectIndex].PackType.BuyButtonPulse != null)
        {
            m_OrderedPackGroups[m_RedirectIndex].PackType.BuyButtonPulse.Stop();
            m_RedirectIndex = -1;
        }

        SaddleBagStorePack pack = subject as SaddleBagStorePack;
        if (pack != null && args != null)
        {
            string arg = args as string;
            Dictionary<string, object> param = new Dictionary<string, object>();

            if (arg.CompareTo("Event_OnAdViewed") == 0)
            {
                param.Add(BIT_STORE_KEY, string.Empty);
                RefreshScroller(param);
            }
            else if (arg.CompareTo("TIMED_STORE_PACK_PURCHASE_SEQUENCE_DONE") == 0)
            {
                RefreshScroller(param);
            }
            else if (arg.CompareTo("Event_RedirectToGems") == 0)
            {
                SetGemsTargetScrollPosition();
            }
            else if (arg.CompareTo("Event_RedirectToBits") == 0)
            {
                SetBitsTargetScrollPosition();
            }
        }
    }
    #endregion
    #endregion // Controller Methods

    #region Serializable Classes
    [Serializable]
    private struct sPonyPackUpsell
    {
        public MinMaxInt LevelRange;
        public string PackName;
    }
    #endregion
}
