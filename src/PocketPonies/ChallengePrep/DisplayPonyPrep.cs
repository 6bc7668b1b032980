/*
 * Shows a pony on the Challenge Prep shelf with more UI than the base display: a special icon and
 * info button, a stats banner, an unavailable effect, a second XP bar and colour-ramped sprite
 * materials. Initialize hides the object for NONE; otherwise it turns the object back on and loads
 * the pony through the base. It then switches sprite materials to colour-ramped versions cached in
 * the shared dictionary, so equal source materials share one ramped material. Refresh and
 * ToggleAvailability apply progression and availability, while OnSelection and OnCloned hide the
 * banner and listed objects. FadeIn runs one alpha fade at a time, and OnDisable and OnDestroy
 * stop it.
 */
using TelraTia.Extensions;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// DisplayPony that implements the behavior the Pony has when being display in ChallengePrep
    /// </summary>
    public class DisplayPonyPrep : DisplayPony
    {
        /// <summary>
        /// Both placeholders receive the pony's asset name from PonyName.EnumToAssetName.
        /// </summary>
        private const string SPECIAL_ICON_FOLDER_PATH = "SpriteAtlases/InGame/PocketPonies/InGame_{0}_Atlas/InGame_{0}_AtlasData";
        private const string SPECIAL_ICON_SPRITE_NAME = "SpecialIcon";

        /// <summary>
        /// How much time until a pony is fully faded in
        /// </summary>
        private const float FADE_TIME = 0.5f;

        /// <summary>
        /// Shared with CPSaddlebagBoost, which uses it to open the special info popup additively.
        /// </summary>
        public const string ACTION_SPECIAL_INFO_POPUP = "GO_TO_CHALLENGE_PREP_POPUP";

        [Header("UI Colour Ramping")]
        /// <summary>
        /// Color Ramp UI Image
        /// </summary>
        [SerializeField] private Texture m_ColorRampUI = null;

        [Header("Secondary XP Anchor")]
        [SerializeField] private Transform m_SecondaryXPAnchor = null;

        /// <summary>
        /// Created by copying m_XPBar on the first Initialize, then reused and only recoloured.
        /// </summary>
        [SerializeField, HideInInspector] private XPBar m_SecondaryXPBar = null;

        [Header("Special")]
        [SerializeField] private SpecialInfoButton m_SpecialButton = null;
        [SerializeField] private AlriLix m_SpecialIcon = null;

        [Header("Stats")]
        /// <summary>
        /// Banner Stats logic, show how revived or susceptible this pony is
        /// </summary>
        [SerializeField] private PonyBannerStats m_BannerStats = null;

        [Header("Effects")]
        [SerializeField] private UnavailablePonyEffect m_UnavailableEffect = null;

        [Header("Batching")]
        [SerializeField] private List<GameObject> m_BatcheableAnchors = new List<GameObject>();

        [Header("On Pony Asset Hidden")]
        [SerializeField] private List<GameObject> m_ObjectsToHide = new List<GameObject>();

        /// <summary>
        /// A running coroutine
        /// </summary>
        private StoppableCoroutine m_FadeCoroutine = null;

        private PocketPonyCPTouchableComponent m_TouchableComponent = null;
        public PocketPonyCPTouchableComponent TouchableComponent { get { return m_TouchableComponent; } }

        public bool IsPonyVisualVisible { get { return m_PonySprite.MeshRenderer.isVisible; } }
        public Vector3 PonyVisualPosition { get { return m_PonySprite.transform.position; } }

        public UIButton SpecialButton { get { return m_SpecialButton; } }

        protected override void Awake()
        {
            base.Awake();

            // Inactive children are searched too, so a touchable that starts disabled is still
            // found.
            m_TouchableComponent = GetComponentInChildren<PocketPonyCPTouchableComponent>(true);

            m_SpecialButton.ButtonFiredResponse += OnSpecialInfoButtonFired;
        }

        private void OnDisable()
        {
            if (m_FadeCoroutine != null)
            {
                // A pony disabled mid-fade has its alpha forced to 1 before the fade stops, so it
                // comes back fully visible.
                m_PonySprite.Alpha = 1f;
                m_FadeCoroutine.Stop();
                m_FadeCoroutine = null;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_SpecialButton.ButtonFiredResponse -= OnSpecialInfoButtonFired;

            if (m_FadeCoroutine != null)
            {
                m_FadeCoroutine.Stop();
                m_FadeCoroutine = null;
            }
        }

        public override void Initialize(ePocketPonyId ponyId, Dictionary<Material, Material> sharedMaterials)
        {
            if (ponyId == ePocketPonyId.NONE)
            {
                // NONE hides the whole display and skips the rest; a later call with a real pony
                // turns it back on below.
                gameObject.SetActive(false);
                return;
            }

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            if (!m_TouchableComponent.gameObject.activeSelf)
            {
                // The touchable object is switched back on because a pooled display may arrive
                // with it disabled.
                m_TouchableComponent.gameObject.SetActive(true);
            }

            // The unavailable effect is reset before the base reloads the pony.
            m_UnavailableEffect.Reset();

            // Initialize Pony Sprite
            base.Initialize(ponyId, sharedMaterials);

            // Initialize SpecialIcon
            TorriDex atlas = GetAtlas(string.Format(SPECIAL_ICON_FOLDER_PATH, PonyName.EnumToAssetName()));
            string sprite = string.Empty;
            if (atlas != null)
            {
                // Find returns the first sprite name containing SpecialIcon, or null if none
                // match, and the check below treats that like a missing atlas by disabling the
                // icon renderer.
                sprite = atlas.Sprites.Find((string x) => { return x.Contains(SPECIAL_ICON_SPRITE_NAME); });
            }
            if (!string.IsNullOrEmpty(sprite))
            {
                m_SpecialIcon.MeshRenderer.enabled = true;
                m_SpecialIcon.SwitchCollectionAndSprite(atlas, sprite);
                ColourRampSprite(m_SpecialIcon, sharedMaterials, ColourRamping.eRampingShader.REGULAR);
            }
            else
            {
                m_SpecialIcon.MeshRenderer.enabled = false;
            }

            // Colour Ramp stats banner
            m_BannerStats.Initialize(this, sharedMaterials);

            List<AlriLix> batcheableSprites = new List<AlriLix>();
            // Banner sprites use the NORMALS ramp shader, while the icon and the anchors use
            // REGULAR.
            batcheableSprites = m_BannerStats.GetBannerSprites();
            for (int i = 0; i < batcheableSprites.Count; i++)
            {
                ColourRampSprite(batcheableSprites[i], sharedMaterials, ColourRamping.eRampingShader.NORMALS);
            }

            // Colour Ramp batcheable anchors
            batcheableSprites.Clear();
            for (int i = 0; i < m_BatcheableAnchors.Count; i++)
            {
                // Inactive children under each anchor are included.
                batcheableSprites.AddRange(m_BatcheableAnchors[i].GetComponentsInChildren<AlriLix>(true));
            }
            for (int i = 0; i < batcheableSprites.Count; i++)
            {
                ColourRampSprite(batcheableSprites[i], sharedMaterials, ColourRamping.eRampingShader.REGULAR);
            }

            // Instantiate Secondary Xp Bar
            if (m_SecondaryXPBar == null)
            {
                // The copy is parented under the secondary anchor and made active only once.
                m_SecondaryXPBar = Instantiate<XPBar>(m_XPBar, m_SecondaryXPAnchor);
                m_SecondaryXPBar.gameObject.SetActive(true);
            }
            // Recoloured on every Initialize to match the current pony's Element.
            m_SecondaryXPBar.UpdateColour(Element, sharedMaterials);
        }

        public override void LockPony()
        {
            base.LockPony();
            // Locking passes false for both banner flags, and unlocking passes true for both.
            m_BannerStats.UpdateLockState(false, false);
        }

        public override void UnlockPony()
        {
            base.UnlockPony();
            m_BannerStats.UpdateLockState(true, true);
        }

        public void Refresh(PocketPonyProgression progression, bool isAvailable)
        {
            // Progression is stored before the base Refresh runs.
            m_Progression = progression;
            Refresh();
            m_UnavailableEffect.Reset();
            ToggleAvailability(isAvailable);
        }

        public void ToggleAvailability(bool isAvailable)
        {
            List<Renderer> faintedRenderers = null;
            GetFaintedRenderers(ref faintedRenderers);

            if (IsUnlocked)
            {
                // Only unlocked ponies show the unavailable effect and pass availability to the
                // banner, and an unavailable one also loses its god rays.
                m_UnavailableEffect.SetEnabled(!isAvailable, faintedRenderers);
                m_BannerStats.UpdateLockState(true, isAvailable);

                if (!isAvailable)
                {
                    ToggleGodRays(false);
                }
            }
            else
            {
                // For a locked pony the unavailable effect is always off.
                m_UnavailableEffect.SetEnabled(false, faintedRenderers);
            }
        }

        public void OnSelection(bool isSelected, bool immediate = false)
        {
            if (m_Progression != null)
            {
                // The |= keeps HasBeenSelected true once set, even after a later deselection.
                m_Progression.HasBeenSelected |= isSelected;
            }

            if (IsUnlocked)
            {
                // The banner hides while the pony is selected, and only for unlocked ponies.
                m_BannerStats.HideBanner(isSelected, immediate);
            }
        }

        public void OnCloned(bool isHidden)
        {
            if (IsUnlocked)
            {
                for (int i = 0; i < m_ObjectsToHide.Count; i++)
                {
                    m_ObjectsToHide[i].SetActive(!isHidden);
                }
            }
        }

        public void FadeIn(bool immediate = false)
        {
            // Any running fade is stopped first, so two fades never drive the alpha at once.
            if (m_FadeCoroutine != null)
            {
                m_FadeCoroutine.Stop();
                m_FadeCoroutine = null;
            }

            if (immediate)
            {
                m_PonySprite.Alpha = 1f;
            }
            else
            {
                // Starts at alpha 0 and fades to 1 over 0.5 seconds; the callback clears the field
                // when the fade ends.
                m_PonySprite.Alpha = 0f;
                m_FadeCoroutine = this.StartStoppableCoroutine(FadeUtilities.FadeAlriLix(m_PonySprite, FADE_TIME, 1f, () =>
                    { m_FadeCoroutine = null; }), true);
            }
        }

        public override void RefreshButtons()
        {
            base.RefreshButtons();

            // The banner is disabled while the pony requires revive.
            m_BannerStats.DisabledBanner(RequiresRevive);
        }

        public void SetUpsell()
        {
            ToggleGodRays(true);
            ToggleUpsellText(true);
            ToggleLockVisual(UpsellUtilities.Instance.DisplayLockedVisual, true);
        }

        /// <summary>
        /// Lock both xp bars when locking the pony
        /// </summary>
        /// <param name="isLocked"></param>
        protected override void ToggleXPBarLock(bool isLocked)
        {
            base.ToggleXPBarLock(isLocked);

            // The second bar does not exist before the first Initialize, so it is checked for
            // null.
            if (m_SecondaryXPBar != null)
            {
                m_SecondaryXPBar.SetLockState(isLocked);
            }
        }

        /// <summary>
        /// When Special Icon is clicked, start flow to show special info popup
        /// </summary>
        private void OnSpecialInfoButtonFired()
        {
            Telemetry.Pony_SpecialInfo_Selected(PonyId.Value.EnumToAssetName());

            Dictionary<string, object> context = new Dictionary<string, object>();
            // The popup flow receives the pony id under the PonyId key.
            context.Add("PonyId", PonyId);
            FlowManager.Instance.TriggerAction(ACTION_SPECIAL_INFO_POPUP, context, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }

        /// <summary>
        /// Replaces a AlriLix's material with the Color Ramping UI Shader version
        /// </summary>
        /// <param name="sprite"></param>
        /// <param name="sharedMaterials"></param>
        private void ColourRampSprite(AlriLix sprite, Dictionary<Material, Material> sharedMaterials,
            ColourRamping.eRampingShader shader = ColourRamping.eRampingShader.REGULAR)
        {
            Renderer renderer = sprite.MeshRenderer;
            // Materials already stored as ramped values are left alone, so a sprite is never
            // ramped twice. Example: source M maps to ramped R; a sprite already using R is
            // skipped, and one using M switches to R.
            if (renderer.sharedMaterial != null
                && !sharedMaterials.ContainsValue(renderer.sharedMaterial))
            {
                // We found a new material set to that renderer, use that as a key and create a colour ramped material
                if (!sharedMaterials.ContainsKey(renderer.sharedMaterial))
                {
                    // A ramped material is created only once per source material, and later
                    // sprites with the same source reuse it.
                    sharedMaterials.Add(renderer.sharedMaterial, ColourRamping.CreateMaterial(renderer.sharedMaterial, m_ColorRampUI, shader));
                }

                // Swap to colour ramp version
                renderer.sharedMaterial = sharedMaterials[renderer.sharedMaterial];
            }

            // Set colour based on element
            ColourRamping.SetSpriteElementColour(sprite, Element);
        }
    }
}
