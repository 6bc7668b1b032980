/*
 * Drives one selectable pony panel in the call-for-backup flow. Initialize takes the pony data,
 * the panel's position index, a revive cost and three callbacks, and sets up the display pony
 * first. It then uses the pony's unlocked state and fatigue to choose the background, the name
 * styling, the rarity plaque and exactly one visible action button. Pressing the ad, gem or go
 * button passes this panel to the matching callback once. SetupForPayoff later captures the panel
 * into a render texture, which OnDestroy releases, and returns the timeline events to play.
 */
using PocketPonies.Challenge.CallForBackup;
using PocketPonies.Upsell;
using System;
using System.Collections.Generic;
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.Challenge.CallForBackup
{
    public class BackupPanel: MonoBehaviour
    {
        // Formats
        private const string PONY_SPRITE_RESOURCE_FORMAT = "SpriteAtlases/Scenes/MysteryBoxSequence/PocketPonies/{0}_Atlas/{0}_AtlasData"; // {0}: Id of Pocket Pony.
        private const string PONY_NAME_FORMAT = "NAME_{0}"; // {0}: Name of Pocket Pony.
        private const string RARITY_FORMAT = "RARITY_{0}"; // {0}: Rarity of Pocket Pony.

        // Shading
        private const string SHADER_RAMP_TEXTURE = "_RampTex";
        /// <summary>
        /// The panel index picks from these lists by modulo, so neighbouring panels alternate
        /// backgrounds; the locked list is used only when locking is shown, as decided in
        /// InitBackground.
        /// </summary>
        private static readonly List<string> BACKGROUND_NAME_PANEL = new List<string>(){"BackUp_Panel_1","BackUp_Panel_2",};
        private static readonly List<string> BACKGROUND_NAME_PANEL_LOCKED = new List<string>(){"BackUp_Panel_Lock_1","BackUp_Panel_Lock_2",};

        // Save
        private const string PAYOFF_LAYER_TAG = "Screenshot";
        private const string PAYOFF_RENDER_TEXTURE_NAME = "CFB_Payoff";

        // Callbacks
        private Action<BackupPanel> m_OnAdButtonFired;
        private Action<BackupPanel> m_OnGemButtonFired;
        private Action<BackupPanel> m_OnGoButtonFired;

        [Header("Background")]
        [SerializeField]
        private AlriLix m_BackgroundSprite;
        [SerializeField]
        private BoxCollider2D m_Dimensions;

        [Header("Pony")]
        [SerializeField]
        private LocalizedTextShadow m_PonyNameText;
        [SerializeField]
        private DisplayPony m_PocketPony;

        [Header("Rarity Plaque")]
        [SerializeField]
        private AlriLix m_PlaqueSprite;
        [SerializeField]
        private BoundedText m_PlaqueText;
        [SerializeField]
        private Texture m_PlaqueRampTexture;
        [SerializeField]
        private Shader m_ColourRampShader;

        [Header("Buttons")]
        [SerializeField]
        private IncentivizedAdButton m_AdButton_Unlocked;
        [SerializeField]
        private IncentivizedAdButton m_AdButton_Locked;
        [SerializeField]
        private GemUIButton m_GemButton;
        [SerializeField]
        private UIButton m_LockButton;
        [SerializeField]
        private UIButton m_FaintButton;
        [SerializeField]
        private UIButton m_GoButton;
        /// <summary>
        /// Initialize sets this to the unlocked or locked ad button variant, and AdButton exposes
        /// it; InitButtons subscribes to whichever one it holds.
        /// </summary>
        private IncentivizedAdButton m_AdButton;

        [Header("Fainted")]
        [SerializeField]
        private Color m_FaintedTextColor;
        [SerializeField]
        private Color m_FaintedShadowColor;

        [Header("Bounce")]
        [SerializeField]
        private BouncyScale m_BounceIn;
        [SerializeField]
        private BouncyScale m_BounceOut;

        [Header("Payoff")]
        [SerializeField]
        private Camera m_PayoffCamera;
        [SerializeField]
        private Renderer m_PayoffRenderer;
        [SerializeField]
        private Transform m_PayoffAnchor;
        /// <summary>
        /// CameraUtilities.TakeScreenshot fills this in SetupForPayoff; it is passed by ref so that
        /// call can assign it, and OnDestroy releases it.
        /// </summary>
        private RenderTexture m_PayoffRenderTexture;

        [Header("Layout")]
        [SerializeField]
        private FontOffset m_FontOffset;

        /// <summary>
        /// A negative cost shows the go button, zero shows the ad button, and a positive cost shows
        /// the gem button initialised with this amount.
        /// </summary>
        private int m_ReviveCost;

        [SerializeField]
        private List<TimelineBaseEvent> m_TimelineEvents = new List<TimelineBaseEvent>();

        #region Properties
        public Bounds PanelBounds
        {
            get { return m_Dimensions.bounds; }
        }

        public ePocketPonyId PonyId
        {
            get { return m_PocketPony.PonyId; }
        }

        public int ReviveCost
        {
            get { return m_ReviveCost; }
        }

        public IncentivizedAdButton AdButton
        {
            get { return m_AdButton; }
        }

        public UIButton GoButton
        {
            get { return m_GoButton; }
        }

        public BouncyScale BounceIn
        {
            get { return m_BounceIn; }
        }

        public BouncyScale BounceOut
        {
            get { return m_BounceOut; }
        }
        #endregion

        #region Unity Methods
        private void OnDestroy()
        {
            // This is set only when SetupForPayoff took a screenshot; releasing it frees the
            // texture's GPU memory before the panel goes away.
            if (m_PayoffRenderTexture != null)
            {
                m_PayoffRenderTexture.Release();
                m_PayoffRenderTexture = null;
            }
        }
        #endregion

        // =========================================================================================================================
        // PUBLIC

        /// <summary>
        /// Initialize.
        /// </summary>
        public void Initialize(PocketPonyData ponyData, int index, int reviveCost, ref Dictionary<Material, Material> sharedMaterials, Action<BackupPanel> adAction, Action<BackupPanel> gemAction, Action<BackupPanel> goAction)
        {
            // The callbacks are only stored here; InitButtons subscribes to the one button that
            // can raise them.
            m_OnAdButtonFired = adAction;
            m_OnGemButtonFired = gemAction;
            m_OnGoButtonFired = goAction;

            m_ReviveCost = reviveCost;

            var progression = PocketPonyProgressionManager.Instance.GetPonyProgression(ponyData.PonyId);
            // A pony with no progression record counts as not fainted.
            var isFainted = (progression == null) ? false : progression.IsFatigued;

            // This must run before the steps below, which read IsUnlocked, PonyName and Element
            // from the display pony.
            m_PocketPony.Initialize(ponyData.PonyId, sharedMaterials);

            // This is chosen before InitButtons, which shows m_AdButton and subscribes to it when
            // the revive cost is zero.
            m_AdButton = m_PocketPony.IsUnlocked ? m_AdButton_Unlocked : m_AdButton_Locked;

            // A fainted pony also gets the locked background, as long as no locked upsell is
            // active.
            InitBackground(!m_PocketPony.IsUnlocked || (isFainted), index);
            InitName(!m_PocketPony.IsUnlocked, isFainted);
            InitPlaque(ponyData.Rarity, ref sharedMaterials);
            InitButtons(m_PocketPony.IsUnlocked, isFainted, reviveCost);

            // Runs last, after the steps above have set the name and plaque text.
            m_FontOffset.RefreshOffset();
        }


        public List<TimelineBaseEvent> SetupForPayoff()
        {
            // Without a payoff camera and renderer, the panel is left as it is and only the
            // timeline events are returned; when both are set, m_PayoffAnchor must be assigned
            // too, because it is hidden below.
            if (m_PayoffCamera != null && m_PayoffRenderer != null)
            {
                // Do Screenshot.
                CameraUtilities.TakeScreenshot(m_PayoffCamera, m_PayoffAnchor, m_PayoffRenderer, ref m_PayoffRenderTexture, PAYOFF_RENDER_TEXTURE_NAME,
                    PAYOFF_LAYER_TAG, 1f, CameraUtilities.ePowerOfTwo.CLOSEST);

                // Set Transform inactive.
                m_PayoffAnchor.gameObject.SetActive(false);

                // Set alpha back to 1.
                var color = m_PayoffRenderer.material.color;
                color.a = 1f;
                m_PayoffRenderer.material.color = color;

                // Set GameObject active.
                m_PayoffRenderer.gameObject.SetActive(true);
            }

            return m_TimelineEvents;
        }
        // =========================================================================================================================
        // PRIVATE

        /// <summary>
        /// Init background.
        /// </summary>
        private void InitBackground(bool isLocked, int index)
        {
            // Locked styling applies only when no upsell type is set for locked ponies; under an
            // upsell, a locked pony gets the normal background.
            isLocked = isLocked && (CallForBackupView.UpsellTypeLocked == eUpsellType.NONE);

            var groupList = isLocked ? BACKGROUND_NAME_PANEL_LOCKED : BACKGROUND_NAME_PANEL;
            // The index wraps over the list: with two entries, index 3 gives 3 % 2 = 1, which is
            // the second name.
            var group = groupList[index % groupList.Count];
            m_BackgroundSprite.SwitchSprite(group);
        }

        /// <summary>
        /// Init name.
        /// </summary>
        private void InitName(bool isLocked, bool isFainted)
        {
            // The name is hidden only for a locked pony with no locked upsell; under an upsell, a
            // locked pony falls through to the fainted or element styling below.
            if (isLocked && (CallForBackupView.UpsellTypeLocked == eUpsellType.NONE))
            {
                m_PonyNameText.gameObject.SetActive(false);
            }
            else if (isFainted)
            {
                m_PonyNameText.SetTextColor(m_FaintedTextColor, true);
                m_PonyNameText.SetShadowColor(m_FaintedShadowColor);
                m_PonyNameText.SetKey(string.Format(PONY_NAME_FORMAT, m_PocketPony.PonyName));                
            }            
            else
            {
                // Element colours come from per-element tables, and the shadow takes the first
                // entry of its colour array.
                m_PonyNameText.SetTextColor(eElementId.TEXT_COLOURS[m_PocketPony.Element], true);
                m_PonyNameText.SetShadowColor(eElementId.TEXT_SHADOW_COLORS[m_PocketPony.Element][0]);
                m_PonyNameText.SetKey(string.Format(PONY_NAME_FORMAT, m_PocketPony.PonyName));
            }
        }

        /// <summary>
        /// Init plaque.
        /// </summary>
        private void InitPlaque(ePocketPonyRarity rarity, ref Dictionary<Material, Material> sharedMaterials)
        {
            // sharedMaterials maps each original plaque material to one ramp-shaded copy, so every
            // panel that shares the dictionary and the source material reuses a single copy
            // instead of creating its own.
            if (!sharedMaterials.ContainsKey(m_PlaqueSprite.MeshRenderer.sharedMaterial))
            {
                var material = new Material(m_PlaqueSprite.MeshRenderer.sharedMaterial);
                material.shader = m_ColourRampShader;
                material.SetTexture(SHADER_RAMP_TEXTURE, m_PlaqueRampTexture);

                sharedMaterials.Add(m_PlaqueSprite.MeshRenderer.sharedMaterial, material);
           }

            // The lookup reads sharedMaterial before the assignment replaces it, so the key is
            // still the original material.
            m_PlaqueSprite.MeshRenderer.material = sharedMaterials[m_PlaqueSprite.MeshRenderer.sharedMaterial];
            ePocketPonyRarity.SetMultiRampColor(rarity, m_PlaqueSprite);

            // The localization key is RARITY_ followed by the rarity's string form, as produced by
            // string.Format.
            m_PlaqueText.UpdateText(LocalizationManager.Instance.GetLocalizedString(string.Format(RARITY_FORMAT,rarity)));
            var textMesh = m_PlaqueText.GetComponent<TextMesh>();
            // The colour is overridden only when the plaque has a TextMesh and the rarity has at
            // least one text colour; the first colour is used.
            if (textMesh != null && ePocketPonyRarity.TextColors.ContainsKey(rarity) && ePocketPonyRarity.TextColors[rarity].Length  > 0)
            {
                textMesh.color = ePocketPonyRarity.TextColors[rarity][0];
            }
        }

        /// <summary>
        /// Init button.
        /// On Fainted - Charge Button.
        /// On Locked - Lock Button.
        /// On Unlocked - Ad Button, Gem Button, Go Button (No Ad, Gem or Go). Determined by Revive Cost.
        /// </summary>
        private void InitButtons(bool isUnlocked, bool isFainted, int reviveCost)
        {
            // Seems like a lot a code since it sets every element off, then selects the appropriate one to turn on.
            // However this is how we need to have it setup.
            m_GoButton.gameObject.SetActive(false);
            m_AdButton_Unlocked.gameObject.SetActive(false);
            m_AdButton_Locked.gameObject.SetActive(false);
            m_GemButton.gameObject.SetActive(false);
            m_LockButton.gameObject.SetActive(false);
            m_FaintButton.gameObject.SetActive(false);

            // The branches run in priority order, and each one enables a single button and
            // returns: fainted beats locked, and locked beats any revive cost. A locked pony under
            // an active locked upsell falls through to the cost checks, so with a cost of 0 it
            // shows m_AdButton_Locked.
            if (isFainted)
            {
                m_FaintButton.gameObject.SetActive(true);
                return;
            }
            else if (!isUnlocked && (CallForBackupView.UpsellTypeLocked == eUpsellType.NONE))
            {
                m_LockButton.gameObject.SetActive(true);
                return;
            }
            else if (reviveCost < 0)
            {
                m_GoButton.gameObject.SetActive(true);
                // Only the go, ad and gem branches subscribe a handler; the faint and lock buttons
                // get none here.
                m_GoButton.ButtonFiredResponse += OnGoButtonFired;
                return;
            }
            else if (reviveCost == 0)
            {
                m_AdButton.gameObject.SetActive(true);
                m_AdButton.ButtonFiredResponse += OnAdButtonFired ;
                return;
            }
            else if (reviveCost > 0)
            {
                m_GemButton.gameObject.SetActive(true);
                m_GemButton.Refresh(false);
                m_GemButton.Initialize(reviveCost);
                m_GemButton.FlowAction += OnGemButtonFired;
                return;
            }
        }
        
        /// <summary>
        /// Ad button was fired.
        /// </summary>
        private void OnAdButtonFired()
        {
            // Unsubscribes before forwarding, so one press reaches the callback once, and later
            // presses on this button are not forwarded until InitButtons subscribes again.
            m_AdButton.ButtonFiredResponse -= OnAdButtonFired ;

            if (m_OnAdButtonFired != null)
            {
                m_OnAdButtonFired(this);
            }
        }

        /// <summary>
        /// Gem button was fired.
        /// </summary>
        private void OnGemButtonFired()
        {
            // This follows the same one-shot pattern as the ad button, using the gem button's
            // FlowAction event.
            m_GemButton.FlowAction -= OnGemButtonFired;

            if (m_OnGemButtonFired != null)
            {
                m_OnGemButtonFired(this);
            }
        }

       
        /// <summary>
        /// Go button was fired.
        /// </summary>
        private void OnGoButtonFired()
        {
            m_GoButton.ButtonFiredResponse -= OnGoButtonFired;

            if (m_OnGoButtonFired != null)
            {
                m_OnGoButtonFired(this);
            }
        }
    }
}
