/*
 * Popup view that shows one of several inspector-configured upsell variants. OnViewLoaded takes a
 * saved screenshot from FlowManager for the background and removes it so it is used once. It then
 * finds the UpsellPopupInfo matching the passed type and applies that variant's sprite, texts,
 * circle content and OK button, and logs telemetry. SetupOkButton subscribes ad or store handlers
 * depending on the button's runtime type, and CloseView removes them again. Opening plays an intro
 * timeline; closing chooses between an outro timeline, a circle transition and no animation, based
 * on FlowManager's last action and view. The store button triggers a flow action carrying
 * store-tab flags.
 */
using System;
using System.Collections.Generic;
using TelraTia.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PocketPonies.Upsell
{
    public class UpsellView : View
    {
        /// <summary>
        /// Key under which callers pass the eUpsellType in the view parameters; OnViewLoaded
        /// unboxes the value directly.
        /// </summary>
        public const string PARAMETER_UPSELL_TYPE = "PARAMTER_UPSELL_TYPE";
        /// <summary>
        /// Key in FlowManager.SavedScreenshots for the background texture; OnViewLoaded removes the
        /// entry after using it.
        /// </summary>
        public const string PARAMTER_SCREENSHOT = "UPSELL_SCREENSHOT";

        public enum eUpsellType
        {
            INSUFFICIENT_BITS,
            INSUFFICIENT_GEMS,
            BOOST_UPSELL,
            BOOST_UPSELL_TIMED,
            /// <summary>
            /// Reported by CurrentUpsellType when no variant matched, and then sent in telemetry
            /// and the opened event.
            /// </summary>
            NONE
        }

        [Header("Screenshot")]
        [SerializeField]
        private Renderer m_ScreenshotRenderer;

        [Header("In / Out")]
        [SerializeField]
        private TimelineAnimationStarter m_IntroTimeline;
        [SerializeField]
        private TimelineAnimationStarter m_OutroTimeline;

        /// <summary>
        /// Last-active view keys for which closing plays the outro timeline instead of a circle
        /// transition.
        /// </summary>
        private static readonly List<string> SKIP_TRANSITION = new List<string> {"MAP", "SADDLEBAG_PONIES", "OPEN_SADDLEBAG_STORE", "QUESTS" };

        /// <summary>
        /// One variant of the popup; OnViewLoaded picks the first entry whose UpsellType matches
        /// the requested type.
        /// </summary>
        [System.Serializable]
        private struct UpsellPopupInfo
        {
            public eUpsellType UpsellType;
            public string TwilightSpriteId;
            /// <summary>
            /// Compared by reference against m_CircleContentRoots; only the matching root is left
            /// active.
            /// </summary>
            public GameObject CircleContentRoot;
            public string TitleTextKey;
            public string BubbleTextKey;
            public string ButtonTextKey;
            /// <summary>
            /// Compared by reference against m_OkButtons; if it is not in that array, every OK
            /// button is hidden and none gets a handler.
            /// </summary>
            public UIButton OkButton;
        }
        [Header("Upsell Info")]
        [SerializeField]
        private UpsellPopupInfo[] m_UpsellInfos;

        /// <summary>
        /// Struct copy of the chosen variant; it is meaningful only when m_IsInitialized is true.
        /// </summary>
        private UpsellPopupInfo m_CurrentInfo;
        private bool m_IsInitialized;

        /// <summary>
        /// Pony id forwarded to the store when the popup was opened from the saddlebag ponies view.
        /// </summary>
        private ePocketPonyId m_InsufficientsFundForPonyId = ePocketPonyId.NONE;

        [Header("Components")]
        [SerializeField]
        private AlriLix m_TwilightSprite;
        [SerializeField]
        private LocalizedText m_TitleText;
        [SerializeField]
        private LocalizedText m_BubbleText;
        [SerializeField]
        private LocalizedText m_ButtonText;

        [SerializeField]
        private GameObject[] m_CircleContentRoots;

        [SerializeField]
        private UIButton[] m_OkButtons;

        [SerializeField]
        private UIButton m_BackgroundCloseButton;
        
        [Header("DEBUG")]
        [SerializeField]
        private eUpsellType m_DebugUpsellType;

        // ================================================================================
        // PROPERTY =======================================================================
#region PROPERTY

        protected eUpsellType CurrentUpsellType
        {
            get {
                // Returns NONE until OnViewLoaded has found a matching variant.
                return this.m_IsInitialized ? this.m_CurrentInfo.UpsellType : eUpsellType.NONE;
            }
        }
#endregion
        // PROPERTY =======================================================================
        // ================================================================================
        // ================================================================================
        // PUBLIC =========================================================================
#region PUBLIC

        public override void OnViewLoaded(Dictionary<string, object> parameters)
        {
            base.OnViewLoaded(parameters);

            // Parameters must not be null, since ContainsKey is called on them further down
            // without a check.
            if( FlowManager.Instance.SavedScreenshots.ContainsKey(UpsellView.PARAMTER_SCREENSHOT) )
            {
                this.m_ScreenshotRenderer.material.mainTexture = FlowManager.Instance.SavedScreenshots[UpsellView.PARAMTER_SCREENSHOT];
                FlowManager.Instance.SavedScreenshots.Remove(UpsellView.PARAMTER_SCREENSHOT);
            }
            else
            {
                // Without a saved screenshot the renderer is hidden rather than showing a stale
                // texture.
                this.m_ScreenshotRenderer.gameObject.SetActive(false);
            }

            if ( parameters.ContainsKey(UpsellView.PARAMETER_UPSELL_TYPE) )
            {
                eUpsellType type = (eUpsellType) parameters[UpsellView.PARAMETER_UPSELL_TYPE];
                // First match wins; later entries with the same type are ignored.
                for(int i=0; i<this.m_UpsellInfos.Length; ++i)
                {
                    if(this.m_UpsellInfos[i].UpsellType == type)
                    {
                        this.m_CurrentInfo = this.m_UpsellInfos[i];
                        this.m_IsInitialized = true;
                        break;
                    }
                }

                // With no match the prefab's default texts and sprites stay as they are, and
                // CurrentUpsellType reports NONE.
                if(this.m_IsInitialized)
                {
                    InitAssets(type);
                }
                else
                {
                    Debug.LogError("Could not find an UpsellInfo for the passed type. Did you trigger the correct upsell popup?");
                }
            }
            else
            {
                Debug.LogError("Did not pass an upsell type to the Upsell Popup View.");
            }

            if (parameters.ContainsKey("LAST_VIEWED_PONY_ID_KEY"))
            {
                this.m_InsufficientsFundForPonyId = (ePocketPonyId)parameters["LAST_VIEWED_PONY_ID_KEY"];
            }

            // Runs even when no variant matched, in which case the NONE type is logged.
            Telemetry.UpsellSeen( CurrentUpsellType.ToString().EnumToAssetName() );

            CustomTelemetryEvents.Instance.LogUpsellTime();
        }

        protected override void StartOpeningSequence()
        {
            // The intro timeline plays first, and base opening runs as its completion callback.
            this.m_IntroTimeline.Play(base.StartOpeningSequence);
        }

        protected override void OnViewOpened()
        {
            base.OnViewOpened();

            GameEvents.Fire(GameEvent.OnUpsellPopupOpened, this, this.CurrentUpsellType);
        }

        protected override void StartClosingSequence()
        {
            // Three paths. A CLOSE action, or returning to a view in SKIP_TRANSITION, plays the
            // outro timeline. Any other destination except PONY_UPSELL_POPUP covers the screen
            // with a circle transition first. PONY_UPSELL_POPUP closes with no animation.
            if (FlowManager.Instance.LastUsedActionKey == "CLOSE" ||
                UpsellView.SKIP_TRANSITION.Contains(FlowManager.Instance.LastActiveViewKey))
            {
                this.m_OutroTimeline.Play(base.StartClosingSequence);
            }
            else if( string.Compare(FlowManager.Instance.LastActiveViewKey, "PONY_UPSELL_POPUP") != 0 )
            {
                // Base closing is passed as the completion callback, so it runs after the circle
                // has covered the screen.
                SceneTransitionManager.Instance.CircleTransitionHideScreen(base.StartClosingSequence);
            }
            else
            {
                base.StartClosingSequence();
            }
        }

        public override void CloseView(Dictionary<string, object> parameters)
        {
            // Mirrors SetupOkButton for every button. Removing a handler that was never added does
            // nothing, so hidden buttons are unaffected.
            for(int i=0; i<this.m_OkButtons.Length; ++i)
            {
                IncentivizedAdButton incentButton = this.m_OkButtons[i] as IncentivizedAdButton;
                if(incentButton != null)
                {
                    incentButton.ButtonFiredResponse -= OnAdButtonPressed;
                    incentButton.OnFailCallback -= OnAdFailed;
                }
                else
                {
                    this.m_OkButtons[i].ButtonFiredResponse -= OnStoreButtonFired;
                }
                
            }

            base.CloseView(parameters);
        }


        /// <summary>
        /// This method is only called when an Incentivized Ad Button is pressed.
        /// </summary>
        protected virtual void OnAdButtonPressed()
        {
            // The background close stays disabled after an ad button fires; only OnAdFailed
            // re-enables it.
            this.m_BackgroundCloseButton.SetEnabled(false);
        }

        protected virtual void OnAdFailed()
        {
            this.m_BackgroundCloseButton.SetEnabled(true);
        }

#endregion
        // PUBLIC =========================================================================
        // ================================================================================
        // ================================================================================
        // PRIVATE =======================================================================
#region PRIVATE

        private void InitAssets(eUpsellType upsellType)
        {
            // Applies the chosen variant's sprite and localization keys, then selects its circle
            // content and OK button.
            this.m_TwilightSprite.SwitchSprite(this.m_CurrentInfo.TwilightSpriteId);
            this.m_TitleText.SetKey(this.m_CurrentInfo.TitleTextKey);
            this.m_BubbleText.SetKey(this.m_CurrentInfo.BubbleTextKey);
            this.m_ButtonText.SetKey(this.m_CurrentInfo.ButtonTextKey);

            SetupCircleContents(this.m_CurrentInfo.CircleContentRoot);
            SetupOkButton(this.m_CurrentInfo.OkButton);
        }



        private void SetupCircleContents(GameObject circleContent)
        {
            for (int i = 0; i < this.m_CircleContentRoots.Length; ++i)
            {
                // Reference comparison: e.g. with roots [A, B, C] and circleContent B, only B
                // stays active; a null circleContent hides all of them.
                this.m_CircleContentRoots[i].SetActive(circleContent == this.m_CircleContentRoots[i]);
            }
        }

        private void SetupOkButton(UIButton okButton)
        {
            for(int i=0; i<this.m_OkButtons.Length; ++i)
            {
                if (this.m_OkButtons[i] == okButton)
                {
                    this.m_OkButtons[i].gameObject.SetActive(true);
                    
                    // Ad buttons get the press and failure handlers; any other button gets the
                    // store handler, which CloseView later removes by the same runtime-type check.
                    IncentivizedAdButton incentButton = this.m_OkButtons[i] as IncentivizedAdButton;
                    if (incentButton != null)
                    {
                        incentButton.ButtonFiredResponse += OnAdButtonPressed;
                        incentButton.OnFailCallback += OnAdFailed;

                        // AdvertisementHelper is told the button's AdLocation as soon as the ad
                        // button is set up, before any press.
                        Budge.Advertisements.AdvertisementHelper.OnAdPromptShown(incentButton.AdLocation);
                    }
                    else
                    {
                        this.m_OkButtons[i].ButtonFiredResponse += OnStoreButtonFired;
                    }
                }
                else
                {
                    this.m_OkButtons[i].gameObject.SetActive(false);
                }
            }
        }

        private void OnStoreButtonFired()
        {
            // The handler unsubscribes itself, so a second press cannot trigger another flow
            // action.
            this.m_CurrentInfo.OkButton.ButtonFiredResponse -= OnStoreButtonFired;

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // Gems sets GEM_STORE_KEY and bits sets BIT_STORE_KEY; the boost types send no store
            // flag.
            if( this.m_CurrentInfo.UpsellType == eUpsellType.INSUFFICIENT_GEMS )
            {
                parameters.Add("GEM_STORE_KEY", true);
            }
            else if ( this.m_CurrentInfo.UpsellType == eUpsellType.INSUFFICIENT_BITS )
            {
                parameters.Add("BIT_STORE_KEY", true);
            }

            // If the popup came from the saddlebag store, CLOSE returns there with the flags.
            // Otherwise the store is opened, and if the popup came from saddlebag ponies, a back
            // action and the pony id are added so going back returns to that pony.
            if (string.Compare(FlowManager.Instance.LastActiveViewKey, "SADDLEBAG_STORE") == 0)
            {
                FlowManager.Instance.TriggerAction("CLOSE", parameters);
            }
            else
            {
                if (string.Compare(FlowManager.Instance.LastActiveViewKey, "SADDLEBAG_PONIES") == 0)
                {
                    parameters.Add("BACK_ACTION_KEY", "OPEN_SADDLEBAG_PONIES");
                    if (this.m_InsufficientsFundForPonyId != ePocketPonyId.NONE)
                    {
                        parameters.Add("LAST_VIEWED_PONY_ID_KEY", this.m_InsufficientsFundForPonyId);
                    }  
                }

                FlowManager.Instance.TriggerAction("OPEN_SADDLEBAG_STORE", parameters);
            }
        }

#endregion
        // PRIVATE =======================================================================
        // ================================================================================
    }
}
