using System;
using System.Collections.Generic;
using System.Linq;
using TelraTia.Extensions;
using PocketPonies.Challenge.SpecialAbility;
using PocketPonies.Utilities;
using UnityEngine;



namespace PocketPonies.PonyStatsPage
{
    /// <summary>
    /// One pony's page: name, rarity plaque, stats, level cap and special ability text.
    /// </summary>
    public class StatPage : DisplayPony
    {
        #region Constants
        private const string PONY_NAME_PREFIX = "NAME_";

        private const string SPECIAL_NAME_PREFIX = "SPECIAL_NAME_";
        private const string SPECIAL_DESC_PREFIX = "SPECIAL_DESC_";

        private const string MOST_EFFECTIVE_PREFIX = "MOST_EFFECTIVE_";

        private const string RARITY_PREFIX = "RARITY_";

        /// <summary>
        /// Format path where {0} is filled with an atlas name.
        /// </summary>
        private const string SPECIAL_ICON_FOLDER_PATH = "SpriteAtlases/InGame/PocketPonies/InGame_{0}_Atlas/InGame_{0}_AtlasData";
        private const string SPECIAL_ICON_SPRITE_NAME = "SpecialIcon_";

        /// <summary>
        /// Shown as the name of a locked pony unless it is the discounted upsell pony.
        /// </summary>
        private const string LOCKED_NAME = "??????";

        public const string MAX_LEVEL_LABEL_LOCALIZED_KEY = "MAX_LEVEL";

        private const string SPECIAL_DESC_IPHONE_BG = "SpecialInfo_Box_iPhone";

        private const string RARITY_MATERIAL_ID = "StatPage_RarityMat";
        private const string ELEMENTUI_MATERIAL_ID = "StatPage_ElementUIMat";
        #endregion


        [Header( "Pony Assets" )]
        [SerializeField]
		private AlriLix m_BaseShadow;


		#region Pony Stats
		[SerializeField]
		[Header( "Pony Stats" )]
		private LocalizedText m_PonyNameLabel;

		[SerializeField]
		private LocalizedText m_PonyRarityLabel;
		[SerializeField]
        // Upgrade Ponies: I changed this from a AlriLix to a TextMesh for the Upgrade Ponies changes
		private TextMesh m_PonyRarityTextMesh;
        // Upgrade Ponies: Added shadow TextMesh for pony rarity
        [SerializeField]
        private TextMesh m_PonyRarityShadowTextMesh;

        [SerializeField]
		private AlriLix m_PonyRarityPlaque;
		[SerializeField]
		private AlriLix m_PonyRarityPlaqueShadow;
        // Upgrade Ponies: Added a ParitcleSystem for the pony rarity sparkles for legendary ponies
        [SerializeField]
        private ParticleSystem m_LegendaryPlaqueSparkles;
        // Upgrade Ponies: Added an AlignToRenderer for the pony rarity plaque for effects and sparkles
        [SerializeField]
        private AlignToRenderer m_RarityPlaqueAlign;

        // Stats Change: Removed power level stars from pony level display and added Stats reference
        [SerializeField]
		private Stats m_PonyStatBars;

		[SerializeField]
		private LocalizedTextShadow m_MaxLevelLabel;

        #endregion

        #region Special Attack


        // Condensed both attack descriptions into a struct.
        //      This is because the app will differentiate between having iPad and iPhone backgrounds with localization.

        #region sSpecialAttackDesc Struct
        [Serializable]
        private struct sSpecialAttackDesc
        {
            public AlriLix Background;
            public LocalizedText SpecialAbilityNameLabel;
            public LocalizedText SpecialAbilityDesciption;
            public LocalizedText SpecialAbilityDesciption2;
            public LocalizedText DoubleXPDescription;
            public GameObject DoubleXPDescriptionBulletPoint;
            public Pulse DoubleXpDescPulse;

            public List<AlignToRenderer> DescriptionAlignToRenderers;

            public AlriLix SpecialAbilityIcon;

            public Transform TextAnchor;


            /// <summary>
            /// Fills the ability name, formatted description, most-effective element and double XP
            /// line, then realigns, because the layout depends on the final text lengths.
            /// </summary>
            public void SetSpecialAbilityDescription( String name, ePocketPonyId id, eElementId element, bool earnsDoubleXP )
            {
                SpecialAbilityNameLabel.SetKey( SPECIAL_NAME_PREFIX + name );
                string localizedDescription = LocalizationManager.Instance.GetLocalizedString( SPECIAL_DESC_PREFIX + name );

                SpecialAbilityData specialAbilityData = SpecialAbilityDataManager.Instance.GetPonySpecialAbility( id );
                // With no ability data the raw localized description is shown as is.
                if( specialAbilityData != null )
                {
                    localizedDescription = specialAbilityData.FormatDescription( localizedDescription );
                }

                SpecialAbilityDesciption.SetKey( SPECIAL_DESC_PREFIX + name );
                SpecialAbilityDesciption.UpdateText( localizedDescription );


                SpecialAbilityDesciption2.SetKey( MOST_EFFECTIVE_PREFIX + ( string )element );

                //check to see if the pony also generates double XP
                DoubleXPDescription.gameObject.SetActive( earnsDoubleXP );
                DoubleXPDescriptionBulletPoint.gameObject.SetActive( earnsDoubleXP );

                // Upgrade Ponies: Realign the description, which depends on some localized text and would become misaligned otherwise
                foreach( AlignToRenderer alignToRenderer in DescriptionAlignToRenderers )
                {
                    alignToRenderer.Realign();
                }
            }
        }
        #endregion // sSpecialAttackDesc Struct
        #endregion // Special Attack


        #region Pony Level
        [SerializeField]
		[Header( "Power Level" )]
		private PowerLevelController m_PowerLevelController;
		public PowerLevelController PowerLevelController
		{
			get
			{
				return m_PowerLevelController;
			}
		}

		[SerializeField]
		private Texture m_RarityColorRampTexture;
		[SerializeField]
		private Texture m_ColorRampUI;

		[SerializeField]
		[Header( "Color Ramping" )]
		private List<AlriLix> m_ColorRampedAssets = new List<AlriLix>();
		#endregion

		[SerializeField]
		[Header( "Font Offsetters" )]
		private List<FontOffset> m_FontOffsets = new List<FontOffset>();

		#region Properties
		public XPBar XPBar
		{
			get
			{
				return m_XPBar;
			}
		}
		public PocketPonyProgression Progression
		{
			get
			{
				return m_Progression;
			}
		}

		public Pulse DoubleXpDescPulse
		{
			get
			{
				return ActiveSpecialAttackDescription.DoubleXpDescPulse;
			}
		}
		public LocalizedText DoubleXpDescription
		{
			get
			{
				return ActiveSpecialAttackDescription.DoubleXPDescription;
			}
		}

		/// <summary>
		/// Whichever background is active decides the description in use. Both properties above
		/// read through this, so it is only valid after Initialize has set the backgrounds.
		/// </summary>
		private sSpecialAttackDesc ActiveSpecialAttackDescription
		{
			get
			{
				if( m_SpecialAttackIpadDesc.Background.gameObject.activeSelf )
				{
					return m_SpecialAttackIpadDesc;
				}
				else
				{
					return m_SpecialAttackIphoneXDesc;
				}
			}
		}

		#endregion

		[Header( "Pony Special Attack" )]
		[SerializeField]
		private sSpecialAttackDesc m_SpecialAttackIpadDesc;
		[SerializeField]
		private sSpecialAttackDesc m_SpecialAttackIphoneXDesc;

		private bool m_IsInitialized = false;


		#region Function Prototypes


		/// <summary>
		/// Runs on every reuse of a pooled page. Visual steps repeat each time, but font offsets
		/// are applied only once.
		/// </summary>
		public override void Initialize( ePocketPonyId ponyId, Dictionary<Material, Material> sharedMaterials )
		{
			base.Initialize( ponyId, sharedMaterials );

			// Swaps in the shared copy only when one has been registered; otherwise the shadow
			// keeps its own material.
			if( sharedMaterials.ContainsKey( m_BaseShadow.MeshRenderer.sharedMaterial ) )
			{
				m_BaseShadow.MeshRenderer.sharedMaterial = sharedMaterials[m_BaseShadow.MeshRenderer.sharedMaterial];
			}
			// With no element, the shadow always gets the neutral ramp colour.
			eElementId.SetMultiRampColor( eElementId.NONE, m_BaseShadow );

            // Stats Change: Initialized the Stats controller so that it can display and hide stats based on their unlock levels
            m_PonyStatBars.Initialize(this);

			// Upgrade Ponies: Changed the display parameter to be the pony's level cap based on its rarity
			m_MaxLevelLabel.UpdateText( string.Format( LocalizationManager.Instance.GetLocalizedString( MAX_LEVEL_LABEL_LOCALIZED_KEY ), Singleton<PocketPonyLevellingManager>.Instance.GetLevelCapForRarity( this.Rarity ) ) );

			//check to see if we need to load iPhone text background
            // Special Abilities Change: Changed the aspect ratio for the background switch, so that the iPhone background sprite is used when necessary on iPhone X
			if( Math.Round( CameraManager.Instance.MainCamera.aspect, 2 ) < 0.75
			    && m_SpecialAttackIpadDesc.Background.gameObject.activeSelf )
			{
				m_SpecialAttackIpadDesc.Background.SwitchSprite( SPECIAL_DESC_IPHONE_BG );
			}
			
			#region Set Rarity Visuals
            //set the text colors
			if( ePocketPonyRarity.TextColors.ContainsKey( this.Rarity ) )
			{
				//set the colors of main and shadow
				m_PonyRarityTextMesh.color = ( Color )ePocketPonyRarity.TextColors[this.Rarity][0];
				m_PonyRarityShadowTextMesh.color = ( Color )ePocketPonyRarity.TextColors[this.Rarity][1];
			}

			m_PonyRarityLabel.SetKey( RARITY_PREFIX + ( string )this.Rarity );

            // Upgrade Ponies: Called AlignToRenderer.Realign for the rarity change, because the text size depends on the pony's rarity
            m_RarityPlaqueAlign.Realign();

			//just set the ramp to the rarity, pass the ramp colour and no id so that it doesnt try to find UV coordinates
			PocketPonies.Utilities.Batching.SetMaterialInstance( RARITY_MATERIAL_ID, m_RarityColorRampTexture, new AlriLix[]{m_PonyRarityPlaque, m_PonyRarityPlaqueShadow} );
			ePocketPonyRarity.SetMultiRampColor( this.Rarity, m_PonyRarityPlaque );
			//shadow should be black no matter what
			ePocketPonyRarity.SetMultiRampColor( ePocketPonyRarity.NONE, m_PonyRarityPlaqueShadow );
			#endregion

            #region Special Attack Settings
            //load in the special attack icon
            string spriteName = SPECIAL_ICON_SPRITE_NAME + PonyName.EnumToAssetName();

			// Both calls go through ActiveSpecialAttackDescription, so they must come after the
			// background switch above.
			ActiveSpecialAttackDescription.SpecialAbilityIcon.SwitchSprite( spriteName );
			ActiveSpecialAttackDescription.SetSpecialAbilityDescription( PonyName, PonyId, Element, m_Progression.EarnsDoubleXP );

			#endregion Special Attack Settings


			//set the radial colours
			// Pocket Ponies Update: Changed the material so that other types of assets could be tinted, e.g. this one for the element shadow
			foreach( AlriLix ramped in m_ColorRampedAssets )
			{
				PocketPonies.Utilities.Batching.SetMaterialInstance( ramped.MeshRenderer, ELEMENTUI_MATERIAL_ID, m_ColorRampUI );
				PocketPonies.Utilities.ColourRamping.SetSpriteElementColour( ramped, Element );
			}

			// Offsets would add up if applied again on a reused page, so this guard runs them only
			// once.
			if( !m_IsInitialized )
			{
				foreach( FontOffset fo in m_FontOffsets )
				{
					fo.RefreshOffset();
				}
				m_IsInitialized = true;
			}
		}

		public override void LockPony()
		{
			base.LockPony();

			// Upgrade Ponies: Changed this to look for a discount instead of searching in the wrong place (Base_PonyDataHandler)
			if( PonyId == Singleton<PocketPonies.Utilities.UpsellUtilities>.Instance.CurrentUpsellPony
			    && Singleton<PocketPonies.Utilities.UpsellUtilities>.Instance.HasDiscount )
			{
				m_PonyNameLabel.UpdateText( LocalizationManager.Instance.GetLocalizedString( PONY_NAME_PREFIX + this.PonyName ).ToUpper() );
			}
			else
			{
				m_PonyNameLabel.UpdateText( LOCKED_NAME );
			}

			// Hidden while locked; UnlockPony shows it and sets it up again.
			m_PowerLevelController.gameObject.SetActive( false );
		}

		public override void UnlockPony()
		{
			base.UnlockPony();

			string nameKey = LocalizationManager.Instance.GetLocalizedString( PONY_NAME_PREFIX + this.PonyName ).ToUpper();
			// Updated only when the upper-cased name differs from the shown text, which avoids
			// rewriting an identical label.
			if( string.Compare( nameKey, m_PonyNameLabel.CurrentText ) != 0 )
			{
				//some dumb localized text label issue where having the same key in th
				m_PonyNameLabel.UpdateText( nameKey );
			}

			m_PowerLevelController.gameObject.SetActive( true );

			m_PowerLevelController.Initialize( m_Progression );
		}

		/// <summary>
		/// Used to Update on the fly
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();

            // Stats Change: Refresh the Stats controller so that it can display and hide stats based on their unlock levels
            m_PonyStatBars.Refresh( this );

            // Locked pages keep the level controller hidden, so it is left alone.
            if( m_IsUnlocked )
			{
				m_PowerLevelController.Initialize( m_Progression );
			}
		}

		// Upgrade Ponies: Override RefreshButtons to change whether the MaxLevelLabel is shown
		public override void RefreshButtons()
		{
			base.RefreshButtons();

			// Upgrade Ponies: Edited this to show the message when the power level doesn't change
			if( RequiresRevive == false
				&& CanLevelUp == false )
			{
				m_MaxLevelLabel.gameObject.SetActive( true );
			}
			else
			{
				m_MaxLevelLabel.gameObject.SetActive( false );
			}
		}
		#endregion
	}
}
