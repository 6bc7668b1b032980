/*
 * Builds the call-for-backup screen: it picks up to three backup ponies for an element, gives each
 * a revive price (free, ad or gems), and stacks their panels under a header. OnViewLoaded reads
 * the flow parameters and gem config, then GetPonyDatas chooses and orders the candidates.
 * InitPanels prices and places them through GetReviveCost, and InitTopPanel and InitIntro align
 * the header and god rays. The opening and closing bounces are counted through shared counters,
 * and the base sequence resumes only when every bounce has finished. Picking a panel closes the
 * view with the fainted and chosen pony ids, while closing without a pick passes no parameters.
 */
using TelraTia.UnityIAP;
using TelraTia.PackDefinitionModule;
using System;
using System.Collections.Generic;
using Budge.Advertisements;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using PocketPonies.Data;
using PocketPonies.Utilities;

namespace PocketPonies.Challenge.CallForBackup
{
    public class CallForBackupView : View
    {
        #region Constants

        /// <summary>
        /// Keys into the flow parameter dictionary that InitParams reads and CloseSuccess writes;
        /// callers must use these same strings.
        /// </summary>
        public const string PARAM_ELEMENT_ID = "ELMENT_ID";
        public const string PARAM_NUM_REVIVES = "NUM_REVIVES";
        public const string PARAM_CHALLENGE_NAME = "CHALLENGE_NAME";
        public const string PARAM_FAINTED_PONY = "FAINTED_PONY";
        public const string PARAM_SWAP_PONY = "SWAP_PONY";
        public const string PARAM_ACTIVE_PONIES = "ACTIVE_PONIES";
        public const string PARAM_CAN_DISPLAY_AD = "CanDisplayAd";
        public const string PARAM_DID_DISPLAY_AD = "DidDisplayAd";

        /// <summary>
        /// Formatted with CONFIG_FORMAT_LOCKED or CONFIG_FORMAT_UNLOCKED to build the config key
        /// for each upsell type.
        /// </summary>
        public const string CONFIG_KEY_UPSELL_TYPE_FORMAT = "CallForBackup_UpsellType_{0}";
        public const string CONFIG_FORMAT_LOCKED = "Locked";
        public const string CONFIG_FORMAT_UNLOCKED = "Unlocked";
        /// <summary>
        /// Formatted with a rarity string from ePocketPonyRarity.PRIORITY_ORDER, giving one
        /// gem-cost key per rarity.
        /// </summary>
        public const string CONFIG_GEM_COST_FORMAT = "CallForBackup_GEMS_{0}";


        /// <summary>
        /// Caps both the number of panels InitPanels creates and the size the locked candidate list
        /// is trimmed toward.
        /// </summary>
        private const int MAX_NUM_PANELS = 3;
        private const float BOUNCE_DELAY = 0.1f;
        private const float GOD_RAY_FADE_TIME = 0.5f;
        /// <summary>
        /// Only the y component is used, as the vertical centre of the panel stack in InitPanels.
        /// </summary>
        private static readonly Vector3 TOP_OFFSET = new Vector3(0, -100, 0);

        // Upsell type when pony is locked.
        static readonly eUpsellType DEFAULT_BEHAVIOUR_LOCKED = eUpsellType.GEMS;

        // Upsell type when pony is unlocked.
        static readonly eUpsellType DEFAULT_BEHAVIOUR_UNLOCKED = eUpsellType.FREE;

        /// <summary>
        /// Static lazy caches for the config-driven upsell types; null means not yet resolved, and
        /// once set they live for the rest of the process, across all view instances.
        /// </summary>
        private static eUpsellType m_UpsellTypeLocked = null;

        private static eUpsellType m_UpsellTypeUnlocked = null;

        /// <summary>
        /// Returns the current configuration value for what unlocked
        /// ponies should do
        /// If no valid value is configured, return the intended default behaviour.
        /// </summary>
        public static eUpsellType UpsellTypeUnlocked
        {
            get
            {
                if (m_UpsellTypeUnlocked == null)
                {
                    try
                    {
                        // The default type is passed as the config fallback, so a missing key
                        // resolves to the default behaviour without an error.
                        string upsellType = ConfigurationManager.Instance.GetStringValue(string.Format(CONFIG_KEY_UPSELL_TYPE_FORMAT, CONFIG_FORMAT_UNLOCKED), DEFAULT_BEHAVIOUR_UNLOCKED);

                        // The explicit conversion from the config string throws for a value it
                        // cannot convert; the catch then caches the default and logs, so later
                        // reads skip the lookup.
                        m_UpsellTypeUnlocked = (eUpsellType)upsellType;
                    }
                    catch
                    {
                        m_UpsellTypeUnlocked = DEFAULT_BEHAVIOUR_UNLOCKED;
                        Debug.LogError("Could not convert configuration value to eUpsellType. Using default behaviour: " + DEFAULT_BEHAVIOUR_UNLOCKED);
                    }

                }
                return m_UpsellTypeUnlocked;
            }
        }


        /// <summary>
        /// Returns the current configuration value for what locked
        /// ponies should do
        /// If no valid value is configured, return the intended default behaviour.
        /// </summary>
        public static eUpsellType UpsellTypeLocked
        {
            get
            {
                if (m_UpsellTypeLocked == null)
                {
                    try
                    {
                        // Same lazy resolution as UpsellTypeUnlocked, using the locked key and the
                        // gems default.
                        string upsellType = ConfigurationManager.Instance.GetStringValue(string.Format(CONFIG_KEY_UPSELL_TYPE_FORMAT, CONFIG_FORMAT_LOCKED), DEFAULT_BEHAVIOUR_LOCKED);

                        m_UpsellTypeLocked = (eUpsellType)upsellType;
                    }
                    catch
                    {
                        m_UpsellTypeLocked = DEFAULT_BEHAVIOUR_LOCKED;
                        Debug.LogError("Could not convert configuration value to eUpsellType. Using default behaviour: " + DEFAULT_BEHAVIOUR_LOCKED);
                    }

                }
                return m_UpsellTypeLocked;
            }
        }
        #endregion

        #region Serialized Fields

        /// <summary>
        /// Inspector values are only fed in as flow parameters when Start runs without a
        /// FlowManager; InitParams overwrites both fields on every load.
        /// </summary>
        [SerializeField]
        private int m_NumRevives;

        [SerializeField]
        private bool m_CanDisplayAd;

        #endregion

        #region Outspoken Fields

        /// <summary>
        /// The panel the player picked; non-null makes StartClosingSequence play the success outro,
        /// and CloseFail clears it.
        /// </summary>
        private BackupPanel m_CurrentPanel;
        private string m_MissionId;
        /// <summary>
        /// Set only by the standalone path in Start; it makes CloseSuccess play the outro locally
        /// instead of triggering the flow, and stops the base closing sequence from running.
        /// </summary>
        private bool m_IsDebug;
        /// <summary>
        /// Completion counter pair shared by the bounce-in and bounce-out passes: the total is the
        /// header plus each bouncing panel, and each callback adds one to the current count.
        /// </summary>
        private int m_TotalBouncePanels;
        private int m_CurrentBouncePanels;
        /// <summary>
        /// Counted by GetReviveCost whenever it prices a panel as an ad; after InitPanels, a
        /// non-zero count reports an ad prompt for that lock state.
        /// </summary>
        private int m_AdCountUnlocked;
        private int m_AdCountLocked;
        /// <summary>
        /// Scratch fields overwritten by GetPonyDatas and by every comparison in the two sort
        /// methods; they hold no state between calls.
        /// </summary>
        private PocketPonyProgression m_ProgressionX;
        private PocketPonyProgression m_ProgressionY;

        /// <summary>
        /// Under the MIXED upsell type, each flag allows one ad-priced panel per lock state;
        /// GetReviveCost clears it on first use. OnViewLoaded does not reset them.
        /// </summary>
        bool m_CanUseAd_Unlocked = true;
        bool m_CanUseAd_Locked = true;
        #endregion

        #region Implementation

        #region Private Fields

        [Header("Debugging")]
        [SerializeField, TypeSafeEnum(typeof(eElementId))]
        private string m_ElementId = eElementId.NONE;

        [Header("Top Panel")]
        [SerializeField]
        private LocalizedText m_AllLockedText;

        [SerializeField]
        private Transform m_TopPanelAnchor;

        [SerializeField]
        private AlriLix m_TopPanelSprite;

        [SerializeField]
        private AlriLix m_TopPanelLockedSprite;

        [SerializeField]
        private UIButton m_CloseButton;

        [SerializeField]
        private UIButton m_FullScreenClose;

        [SerializeField]
        private Renderer m_GodRays;

        [Header("Bounce")]
        [SerializeField]
        private BouncyScale m_TopBounceIn;

        [SerializeField]
        private BouncyScale m_TopBounceOut;

        [Header("Panels")]
        [SerializeField]
        private BackupPanel m_BackupPanelResource;

        [SerializeField]
        private Transform m_BackupPanelAnchor;

        [Header("Animation")]
        [SerializeField]
        private TimelineAnimationStarter m_SelectedPanelAnimation;

        [SerializeField]
        private Transform m_ScaleAnchor;

        [Header("SFX")]
        [SerializeField]
        private AudioClip m_IntroSFX;

        [SerializeField]
        private AudioClip m_SuccessSFX;

        private List<String> m_ActivePonies = new List<String>();
        private List<BackupPanel> m_BackupPanels = new List<BackupPanel>();
        /// <summary>
        /// Passed by ref to every panel's Initialize, so all panels share this one dictionary.
        /// </summary>
        private Dictionary<Material, Material> m_PonyMaterials = new Dictionary<Material, Material>();

        private String m_FaintedPonyId = string.Empty;
        /// <summary>
        /// Gem cost per rarity string, filled by InitConfigs; a rarity with no config entry stores
        /// -1.
        /// </summary>
        private Dictionary<string, int> m_CostDictionary = new Dictionary<string, int>();

        #endregion

        #region Private Methods

        protected override void Start()
        {
            base.Start();

            // No FlowManager instance means the scene is running on its own, so the services a
            // normal flow would have set up are started here and the view loads and opens itself
            // with the inspector values.
            if (FlowManager.IsInstanceNull)
            {
                DataServerClient.Instance.Initialize("MyLittlePonyPocketPonies1.5.1", LocalizationManager.Instance.Language);
                LocalizationManager.Instance.InitWithSavedLanguage();
                ConfigurationManager.Instance.Initialize();

                SingletonComponent<Store>.PrewarmInstance();
                Singleton<PackDefinition>.PrewarmInstance();
                eSaddlebagDiorama.Initialize();
                StoreUtilities.InitializePonyLockState();

                // prewarming - just accessing the value will load the prefab
                var sceneTransitionManagerPrewarm = SceneTransitionManager.Instance.name;

                // Debug mode keeps the success and close paths from calling into the flow.
                m_IsDebug = true;
                var prams = new Dictionary<string, object>();
                prams.Add(PARAM_ELEMENT_ID, m_ElementId);
                prams.Add(PARAM_NUM_REVIVES, m_NumRevives);
                prams.Add(PARAM_CAN_DISPLAY_AD, m_CanDisplayAd);
                this.OnViewLoaded(prams);
                this.OpenView(prams);
            }
        }

        public override void OnViewLoaded(Dictionary<string, object> parameters)
        {
            base.OnViewLoaded(parameters);
            // The ad counters are reset before InitPanels because GetReviveCost increments them
            // while pricing.
            m_AdCountUnlocked = 0;
            m_AdCountLocked = 0;
            this.InitParams(parameters);
            // Both close buttons take the no-selection path, which passes no swap parameters.
            m_CloseButton.ButtonFiredResponse += this.CloseFail;
            m_FullScreenClose.ButtonFiredResponse += this.CloseFail;
            // Gem costs must be loaded before InitPanels, since GetReviveCost reads
            // m_CostDictionary.
            this.InitConfigs();

            List<PocketPonyData> ponyDatas = this.GetPonyDatas();
            // The panels must exist before InitTopPanel, which aligns the header with the first
            // panel, and before InitIntro, which resets every panel's bounce scale.
            this.InitPanels(ponyDatas);
            this.InitTopPanel(ponyDatas);
            this.InitIntro();

            // Records the fainted pony id in the challenge save state when one is available.
            if (ChallengeBaseView.SaveState)
            {
                ChallengeBaseView.SaveState.CallForBackupId = m_FaintedPonyId;
            }

            // The counts were filled during InitPanels, so each prompt event fires once per load
            // if any panel of that lock state is priced as an ad.
            if (m_AdCountUnlocked > 0)
            {
                AdvertisementHelper.OnAdPromptShown("CallForBackupUnlockedAD");
            }

            if (m_AdCountLocked > 0)
            {
                AdvertisementHelper.OnAdPromptShown("CallForBackupLockedAD");
            }
        }

        protected override void StartOpeningSequence()
        {
            // Fades the god rays from the zero alpha set in InitIntro up to full alpha.
            StartCoroutine(FadeUtilities.FadeRenderer(m_GodRays, 1, GOD_RAY_FADE_TIME));
            AudioManager.Instance.PlaySFX(m_IntroSFX);
            m_CurrentBouncePanels = 0;
            // Starts at one for the header bounce; the loop adds one per panel, each staggered by
            // BOUNCE_DELAY (0.1 s, 0.2 s, 0.3 s for three panels).
            m_TotalBouncePanels = 1;
            m_TopBounceIn.StartBounce(this.OnPanelBounceIn);

            for (int i = 0; i < m_BackupPanels.Count; i++)
            {
                m_TotalBouncePanels++;
                m_BackupPanels[i].BounceIn.StartBounce(BOUNCE_DELAY * (i + 1), this.OnPanelBounceIn);
            }
        }

        protected override void StartClosingSequence()
        {
            // With a picked panel, the success outro runs first and ends by calling
            // BounceOutPanels; otherwise the panels bounce out right away.
            if (m_CurrentPanel != null)
            {
                this.DoSuccessOutro();
            }
            else
            {
                this.BounceOutPanels();
            }
        }

        private void InitConfigs()
        {
            int configValue = -1;
            for(int i =0; i < ePocketPonyRarity.PRIORITY_ORDER.Count;i++)
            {
                // Keys already present are skipped, so a rarity that appears again or a second
                // load keeps the first value read.
                if(!m_CostDictionary.ContainsKey(ePocketPonyRarity.PRIORITY_ORDER[i]))
                {
                    // A missing config entry yields -1, the same value GetReviveCost returns for a
                    // free revive.
                    configValue = ConfigurationManager.Instance.GetIntValue(string.Format(CONFIG_GEM_COST_FORMAT, ((string) ePocketPonyRarity.PRIORITY_ORDER[i])),-1);
                    m_CostDictionary.Add(((string)ePocketPonyRarity.PRIORITY_ORDER[i]).ToString(), configValue);
                }
            }
        }

        /// <summary>
        /// Each parameter is optional, and a missing one leaves the current field value, except
        /// can-display-ad, which then becomes false.
        /// </summary>
        private void InitParams(Dictionary<string, object> flowParams)
        {
            if (flowParams.ContainsKey(PARAM_ELEMENT_ID))
            {
                m_ElementId = flowParams[PARAM_ELEMENT_ID].ToString();
            }

            if (flowParams.ContainsKey(PARAM_FAINTED_PONY))
            {
                m_FaintedPonyId = flowParams[PARAM_FAINTED_PONY].ToString();
            }

            if (flowParams.ContainsKey(PARAM_ACTIVE_PONIES))
            {
                // The cast keeps a reference to the caller's list, not a copy.
                m_ActivePonies = (List<String>)flowParams[PARAM_ACTIVE_PONIES];
            }

            if (flowParams.ContainsKey(PARAM_CHALLENGE_NAME))
            {
                m_MissionId = flowParams[PARAM_CHALLENGE_NAME].ToString();
            }

            m_CanDisplayAd = flowParams.ContainsKey(PARAM_CAN_DISPLAY_AD) && (bool)flowParams[PARAM_CAN_DISPLAY_AD];

            m_NumRevives = 0;
            if (flowParams.ContainsKey(PARAM_NUM_REVIVES))
                m_NumRevives = (int)flowParams[PARAM_NUM_REVIVES];
            else
                flowParams.Add(PARAM_NUM_REVIVES, 0);
        }

        /// <summary>
        /// Returns -1 for free, 0 for an ad, or the configured gem cost, and resolves each type by
        /// recursion. Example: a locked pony under MIXED with an ad available takes the first
        /// branch, clears m_CanUseAd_Locked and recurses as AD_ONLY, returning 0. The next locked
        /// pony falls through to GEMS and returns its rarity cost from m_CostDictionary.
        /// </summary>
        private int GetReviveCost(eUpsellType upsellType, bool canDisplayAd, bool isUnlocked, int numRevives, PocketPonyData ponyData, eUpsellType defaultBehaviour)
        {
            // Once the requested type equals the fallback, the fallback becomes FREE, so a further
            // fallback ends at FREE instead of recursing forever. Example: GEMS with a GEMS
            // default and an unpriced rarity recurses as FREE and returns -1.
            if (upsellType == defaultBehaviour)
            {
                defaultBehaviour = eUpsellType.FREE;
            }
            int returnValue = 0;
            if (upsellType == eUpsellType.FREE)
            {
                returnValue = -1; //Set to FREE
            }
            else if (upsellType == eUpsellType.AD_ONLY)
            {
                if (canDisplayAd)
                {
                    returnValue = 0;
                    if (isUnlocked)
                    {
                        m_AdCountUnlocked++;
                    }
                    else
                    {
                        m_AdCountLocked++;
                    }

                }
                else
                {
                    // Without an ad, AD_ONLY falls back to the unlocked default for both lock
                    // states, not to the defaultBehaviour argument.
                    returnValue = GetReviveCost(DEFAULT_BEHAVIOUR_UNLOCKED, canDisplayAd, isUnlocked, numRevives, ponyData, defaultBehaviour);
                }
            }
            else if (upsellType == eUpsellType.GEMS)
            {
                if (ponyData != null)
                {
                    if (ponyData.Rarity == ePocketPonyRarity.RAINBOW)
                    {
                        // Rainbow ponies are priced as the pony whose id StrippedPonyId returns;
                        // if that lookup gives null, the recursive call takes the null branch and
                        // uses the fallback.
                        ponyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(ePocketPonyId.StrippedPonyId(ponyData.PonyId));
                        returnValue = GetReviveCost(upsellType, canDisplayAd, isUnlocked, numRevives, ponyData, defaultBehaviour);
                    }
                    else if (m_CostDictionary.ContainsKey(ponyData.Rarity.ToString()))
                    {
                        returnValue = m_CostDictionary[ponyData.Rarity.ToString()];
                    }
                    else
                    {
                        returnValue = GetReviveCost(defaultBehaviour, canDisplayAd, isUnlocked, numRevives, ponyData, defaultBehaviour);
                    }
                }
                else
                {
                    returnValue = GetReviveCost(defaultBehaviour, canDisplayAd, isUnlocked, numRevives, ponyData, defaultBehaviour);
                }
            }
            else if (upsellType == eUpsellType.MIXED)
            {
                if (canDisplayAd)
                {
                    // The locked and unlocked flags are separate, so each lock state can get one
                    // ad-priced panel.
                    if (isUnlocked && m_CanUseAd_Unlocked)
                    {
                        m_CanUseAd_Unlocked = false;
                        returnValue = GetReviveCost(eUpsellType.AD_ONLY, canDisplayAd, isUnlocked, numRevives, ponyData, defaultBehaviour);
                    }
                    else if (!isUnlocked && m_CanUseAd_Locked)
                    {
                        m_CanUseAd_Locked = false;
                        returnValue = GetReviveCost(eUpsellType.AD_ONLY, canDisplayAd, isUnlocked, numRevives, ponyData, defaultBehaviour);
                    }
                    else
                    {
                        returnValue = GetReviveCost(eUpsellType.GEMS, canDisplayAd, isUnlocked, numRevives, ponyData, defaultBehaviour);
                    }
                }
                else
                {
                    returnValue = GetReviveCost(eUpsellType.GEMS, canDisplayAd, isUnlocked, numRevives, ponyData, defaultBehaviour);
                }
            }
            else
            {
                // Any other type, such as DISABLED, is priced with the fallback.
                returnValue = GetReviveCost(defaultBehaviour, canDisplayAd, isUnlocked, numRevives, ponyData,defaultBehaviour);
            }
            return returnValue;
        }

        /// <summary>
        /// Builds the candidate list in this order: available unlocked ponies, then offerable
        /// locked ones, then fatigued ones. InitPanels shows only the first MAX_NUM_PANELS, so
        /// fatigued ponies appear only when the other groups leave room.
        /// </summary>
        private List<PocketPonyData> GetPonyDatas()
        {
            List<PocketPonyData> pocketPonyDatas = new List<PocketPonyData>();

            // A null result from the data manager leaves the list empty.
            var temp = Singleton<PocketPonyDataManager>.Instance.GetPoniesForElement(m_ElementId);
            if (temp != null)
                pocketPonyDatas = new List<PocketPonyData>(temp);

            // Remove active and locked rainbow ponies...
            pocketPonyDatas.RemoveAll(x =>
                m_ActivePonies.Contains(x.PonyId) ||
                (x.Rarity == ePocketPonyRarity.RAINBOW && !StoreUtilities.IsPonyUnlocked(x.PonyId)));

            List<PocketPonyData> tired_ponies = new List<PocketPonyData>();
            List<PocketPonyData> unowned_ponies = new List<PocketPonyData>();

            // The index only moves forward when the pony stays in the list; every removal reuses
            // the same index.
            for (int i = 0; i < pocketPonyDatas.Count;)
            {
                if (!StoreUtilities.IsPonyUnlocked(pocketPonyDatas[i].PonyId))
                {
                    // Locked ponies on the upsell exclusion list are dropped entirely, not
                    // offered.
                    if (!ePocketPonyId.UpsellExclusionList.Contains(pocketPonyDatas[i].PonyId))
                    {
                        unowned_ponies.Add(pocketPonyDatas[i]);
                    }

                    pocketPonyDatas.RemoveAt(i);
                    continue;
                }
                else
                {
                    m_ProgressionX = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(pocketPonyDatas[i].PonyId);
                    if (m_ProgressionX != null && m_ProgressionX.IsFatigued)
                    {
                        tired_ponies.Add(pocketPonyDatas[i]);
                        pocketPonyDatas.RemoveAt(i);
                        continue;
                    }
                    else
                    {
                        i++;
                        continue;
                    }
                }
            }

            // sort the unlocked ponies
            pocketPonyDatas.Sort(this.BackupSortUnlocked);

            // sort the locked ponies
            unowned_ponies.Sort(this.BackupSortLocked);

            // remove locked ponies of a repeated rarity until we're left with MAX_NUM_PANELS
            if (unowned_ponies.Count > 1)
            {
                // The list is sorted by rarity, so equal rarities are adjacent; later duplicates
                // are removed until the count reaches MAX_NUM_PANELS. Example: rarities A, A, B, C
                // (count 4) lose the second A, leaving 3, and the loop stops.
                for (int i = 1; i < unowned_ponies.Count;)
                {
                    if (unowned_ponies.Count <= MAX_NUM_PANELS)
                    {
                        break;
                    }

                    if (unowned_ponies[i - 1].Rarity == unowned_ponies[i].Rarity)
                    {
                        unowned_ponies.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            tired_ponies.Sort(this.BackupSortUnlocked);

            // keep at most two unlocked ponies when there are locked ones to offer
            if (pocketPonyDatas.Count > 2 && unowned_ponies.Count > 0)
            {
                // Clean the ponies list to make room for the other categories.
                pocketPonyDatas.RemoveRange(2, pocketPonyDatas.Count - 2);
            }

            // build the final list
            pocketPonyDatas.AddRange(unowned_ponies);
            pocketPonyDatas.AddRange(tired_ponies);

            return pocketPonyDatas;
        }

        /// <summary>
        /// Orders by progression level, highest first (Y is compared with X), then by rarity
        /// ascending. If either progression is missing, it returns 0 and treats the pair as equal.
        /// </summary>
        private int BackupSortUnlocked(PocketPonyData ponyDataX, PocketPonyData ponyDataY)
        {
            this.m_ProgressionX = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyDataX.PonyId);
            this.m_ProgressionY = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyDataY.PonyId);
            int value = 0;

            if (ponyDataX != null &&
                ponyDataY != null &&
                this.m_ProgressionX != null &&
                this.m_ProgressionY != null)
            {
                if (value == 0)
                {
                    value = m_ProgressionY.Level.CompareTo(m_ProgressionX.Level);
                }

                if (value == 0)
                {
                    value = ponyDataX.Rarity.CompareTo(ponyDataY.Rarity);
                }
            }

            return value;
        }

        /// <summary>
        /// The reverse priority of BackupSortUnlocked: rarity ascending first, then level highest
        /// first. It also returns 0 if either progression is missing.
        /// </summary>
        private int BackupSortLocked(PocketPonyData ponyDataX, PocketPonyData ponyDataY)
        {
            this.m_ProgressionX = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyDataX.PonyId);
            this.m_ProgressionY = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyDataY.PonyId);
            int value = 0;

            if (ponyDataX != null &&
                ponyDataY != null &&
                this.m_ProgressionX != null &&
                this.m_ProgressionY != null)
            {
                if (value == 0)
                {
                    value = ponyDataX.Rarity.CompareTo(ponyDataY.Rarity);
                }

                if (value == 0)
                {
                    value = m_ProgressionY.Level.CompareTo(m_ProgressionX.Level);
                }
            }

            return value;
        }

        private void InitPanels(List<PocketPonyData> ponyDatas)
        {
            eUpsellType upsellTier = eUpsellType.DISABLED;
            eUpsellType defaultBehaviour = eUpsellType.DISABLED;
            int reviveCost = 0;
            BackupPanel panel;
            int panelCount = Mathf.Min(ponyDatas.Count, MAX_NUM_PANELS);
            bool isUnlocked = false;

            for (int i = 0; i < panelCount; i++)
            {
                isUnlocked = StoreUtilities.IsPonyUnlocked(ponyDatas[i].PonyId);

                // An ad is offered only if one is preloaded for this lock state and the flow
                // allowed ads.
                var canDisplayAd = isUnlocked ? InGameReviveButton.IsAdPreloaded_Unlocked : InGameReviveButton.IsAdPreloaded_Locked;
                canDisplayAd = canDisplayAd && m_CanDisplayAd;
                upsellTier = isUnlocked ? UpsellTypeUnlocked : UpsellTypeLocked;
                defaultBehaviour = isUnlocked ? DEFAULT_BEHAVIOUR_UNLOCKED : DEFAULT_BEHAVIOUR_LOCKED;

                reviveCost = GetReviveCost(upsellTier, canDisplayAd, isUnlocked, m_NumRevives, ponyDatas[i], defaultBehaviour);
                panel = Instantiate<BackupPanel>(this.m_BackupPanelResource, this.m_BackupPanelAnchor);
                // Stacks the panels around TOP_OFFSET.y with one panel height (h, the bounds
                // height divided by the anchor scale) between them. Example: three panels with h =
                // 200 sit at 100, -100 and -300.
                panel.transform.localPosition = Vector3.up * (TOP_OFFSET.y + ((panelCount - 1) * (panel.PanelBounds.size.y / m_BackupPanelAnchor.localScale.y) /2f) - (i * (panel.PanelBounds.size.y / m_BackupPanelAnchor.localScale.y)));

                panel.Initialize(ponyDatas[i], i, reviveCost, ref this.m_PonyMaterials, this.OnAdButtonFired, this.OnGemButtonFired, this.OnGoButtonFired);
                m_BackupPanels.Add(panel);
            }
        }

        private void InitTopPanel(List<PocketPonyData> ponyDatas)
        {
            if (this.m_BackupPanels.Count > 0)
            {
                bool allLocked = true;
                // Panel i was built from ponyDatas[i], so indexing ponyDatas by panel index checks
                // the same pony.
                for (int i = 0; i < m_BackupPanels.Count; i ++)
                {
                    if (StoreUtilities.IsPonyUnlocked(ponyDatas[i].PonyId))
                    {
                        allLocked = false;
                        break;
                    }
                }

                m_TopPanelSprite.gameObject.SetActive(!allLocked);
                m_TopPanelLockedSprite.gameObject.SetActive(allLocked);
                m_AllLockedText.gameObject.SetActive(allLocked);

                MeshRenderer sprite = allLocked ? m_TopPanelLockedSprite.MeshRenderer : m_TopPanelSprite.MeshRenderer;
                // The gap between the header sprite's bottom and the first panel's top;
                // subtracting it moves the anchor so the two edges meet.
                float offset = sprite.bounds.min.y - this.m_BackupPanels[0].PanelBounds.max.y;
                this.m_TopPanelAnchor.transform.position -= (Vector3.up * offset);
            }
        }

        private void InitIntro()
        {
            // Puts every bounce at its start scale before the opening sequence plays.
            this.m_TopBounceIn.Initialize(initializeScale: true);

            for (int i = 0; i < m_BackupPanels.Count; i++)
            {
                m_BackupPanels[i].BounceIn.Initialize(initializeScale: true);
            }

            Vector3 position = m_GodRays.transform.position;
            // Lines the god rays up vertically with the aligned header, so this must run after
            // InitTopPanel.
            position.y = m_TopPanelAnchor.position.y;
            m_GodRays.transform.position = position;

            Color color = m_GodRays.material.color;
            // Alpha starts at zero for the fade-in in StartOpeningSequence.
            color.a = 0;
            m_GodRays.material.color = color;
        }

        #endregion

        #region Events

        /// <summary>
        /// The ad button's outcome is awaited instead of closing right away: success closes with
        /// this panel, and failure only removes the handlers.
        /// </summary>
        private void OnAdButtonFired(BackupPanel backupPanel)
        {
            m_CurrentPanel = backupPanel;

            if (m_CurrentPanel != null)
            {
                this.m_CurrentPanel.AdButton.OnSuccessCallback += this.OnAdSuccess;
                this.m_CurrentPanel.AdButton.OnFailCallback += this.OnAdFailed;
            }
        }

        private void OnAdSuccess()
        {
            this.OnAdDone();
            this.CloseSuccess();
        }

        private void OnAdFailed()
        {
            this.OnAdDone();
        }

        private void OnAdDone()
        {
            if (m_CurrentPanel != null)
            {
                // The handlers are removed from the panel chosen last, so a second ad press on
                // another panel replaces the selection.
                this.m_CurrentPanel.AdButton.OnSuccessCallback -= this.OnAdSuccess;
                this.m_CurrentPanel.AdButton.OnFailCallback -= this.OnAdFailed;
            }
        }

        private void OnGoButtonFired(BackupPanel backupPanel)
        {
            m_CurrentPanel = backupPanel;
            this.CloseSuccess();
        }

        private void OnGemButtonFired(BackupPanel backupPanel)
        {
            m_CurrentPanel = backupPanel;

            if (m_CurrentPanel != null)
            {
                // The gem amount is the cost the panel was given from GetReviveCost.
                GemCurrencyManager.SpendFunds(PocketPonyCurrencyManager.eCurrencyLocation.CallForBackup.ToString(), backupPanel.ReviveCost, 1);
            }

            this.CloseSuccess();
        }

        private void CloseSuccess()
        {
            if (m_CurrentPanel != null)
            {
                if (m_IsDebug)
                {
                    this.DoSuccessOutro();
                }
                else
                {
                    // Telemetry is sent only when a mission name was passed, and it separates
                    // owned ponies from rented (locked) ones.
                    if (!string.IsNullOrEmpty(this.m_MissionId))
                    {
                        if (StoreUtilities.IsPonyUnlocked(m_CurrentPanel.PonyId))
                        {
                            Telemetry.Challenge_Pony_Backup(this.m_MissionId);
                        }
                        else
                        {
                            Telemetry.Challenge_Pony_Backup_Rented(this.m_MissionId);
                        }
                    }

                    var prams = new Dictionary<string, object>();
                    prams.Add(CallForBackupView.PARAM_FAINTED_PONY, this.m_FaintedPonyId);
                    // The chosen pony id travels with the fainted id, so the receiving flow can
                    // swap them.
                    prams.Add(CallForBackupView.PARAM_SWAP_PONY, this.m_CurrentPanel.PonyId.ToString());

                    FlowManager.Instance.TriggerAction("CLOSE", prams, null, LoadSceneMode.Additive);
                }
            }
            else
            {
                // Reached when no panel is selected.
                this.CloseFail();
            }
        }

        private void CloseFail()
        {
            // Clearing the selection makes StartClosingSequence bounce out every panel without the
            // success outro.
            m_CurrentPanel = null;
            FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
        }

        private void BounceOutPanels()
        {
            m_TopBounceOut.Initialize(initializeScale: true);

            for (int i = 0; i < m_BackupPanels.Count; i++)
            {
                // The selected panel is skipped because it has been moved under the scale anchor
                // and is animated by the outro.
                if (m_BackupPanels[i] != this.m_CurrentPanel)
                {
                    m_BackupPanels[i].BounceOut.Initialize(initializeScale: true);
                }
            }

            this.m_TopBounceOut.StartBounce(this.OnPanelBounceOut);
            this.m_CurrentBouncePanels = 0;
            // Counts the header; the loop adds one for each panel that bounces out.
            this.m_TotalBouncePanels = 1;

            for (int i = 0; i < m_BackupPanels.Count; i++)
            {
                if (m_BackupPanels[i] != m_CurrentPanel)
                {
                    this.m_TotalBouncePanels++;
                    m_BackupPanels[i].BounceOut.StartBounce(BOUNCE_DELAY * (i + 1), this.OnPanelBounceOut);
                }
            }
        }

        private void OnPanelBounceIn()
        {
            this.m_CurrentBouncePanels++;

            // Uses >= so the final callback ends the wait even if the counters go past the total.
            if (m_CurrentBouncePanels >= m_TotalBouncePanels)
            {
                this.OnAllPanelsBouncedIn();
            }
        }

        private void OnAllPanelsBouncedIn()
        {
            base.StartOpeningSequence();
        }

        private void DoSuccessOutro()
        {
            AudioManager.Instance.PlaySFX(this.m_SuccessSFX);
            // Moves the scale anchor onto the panel and reparents the panel at its origin, so the
            // payoff animation scales around the panel's own position.
            m_ScaleAnchor.transform.position = m_CurrentPanel.transform.position;
            m_CurrentPanel.transform.parent = m_ScaleAnchor;
            m_CurrentPanel.transform.localPosition = Vector3.zero;
            StartCoroutine(FadeUtilities.FadeRenderer(m_GodRays, 0, GOD_RAY_FADE_TIME));
            m_SelectedPanelAnimation.SetEvents(m_CurrentPanel.SetupForPayoff());
            m_SelectedPanelAnimation.PrewarmEvents(false);
            // BounceOutPanels runs when the timeline finishes, so the remaining panels leave after
            // the payoff.
            m_SelectedPanelAnimation.Play(this.BounceOutPanels);
        }

        private void OnPanelBounceOut()
        {
            this.m_CurrentBouncePanels++;

            if (m_CurrentBouncePanels >= m_TotalBouncePanels)
            {
                this.OnAllPanelsBouncedOut();
            }
        }

        private void OnAllPanelsBouncedOut()
        {
            // In standalone debug mode there is no flow to close into, so the view stays after the
            // bounce-out.
            if (!m_IsDebug)
            {
                base.StartClosingSequence();
            }
        }

        #endregion

        #endregion
    }
}
