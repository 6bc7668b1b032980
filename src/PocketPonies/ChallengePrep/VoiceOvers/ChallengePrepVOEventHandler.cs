/*
 * Plays challenge-preparation tutorial and upsell voiceovers in response to eight game events,
 * registered in Awake and unregistered in OnDestroy. The slot-color and info-popup handlers pass
 * PlayVO an optional callback built by the inherited GetVOCallback. The info-button and info-popup
 * handlers use their arguments to choose between special-ability and boost voiceovers. The
 * store-pony handler asks VoiceoverUtilities for a pack-specific resource. The upsell handler
 * picks a discount voiceover from the current upsell type held by UpsellUtilities.
 */
using TelraTia.Voiceovers.VoiceoverResources;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.ChallengePrep.VoiceOvers
{
    public class ChallengePrepVOEventHandler : VoiceoverEventHandler
    {
        #region CONST
        /// <summary>
        /// Lists the boost types that have their own info-popup voiceover. Any other type,
        /// including NONE, falls back to the generic special-info popup voiceover.
        /// </summary>
        private static readonly Dictionary<eBoostType, string> BOOST_INFO_VO_KEYS = new Dictionary<eBoostType, string>()
        {
            {eBoostType.HP, "BOOST_INFO_HEALTH" },
            {eBoostType.POWER, "BOOST_INFO_POWER" },
            {eBoostType.PROJECTILE, "BOOST_INFO_PROJECTILE" }
        };
        #endregion

        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();
            GameEvents.Register(GameEvent.FTUX_SlotColor1, this);
            GameEvents.Register(GameEvent.FTUX_SlotColor2, this);
            GameEvents.Register(GameEvent.FTUX_SpecialInfoButton, this);
            GameEvents.Register(GameEvent.FTUX_SpecialInfoPopup, this);
            GameEvents.Register(GameEvent.FTUX_BoostEquip, this);
            GameEvents.Register(GameEvent.FTUX_TapStorePony, this);
            GameEvents.Register(GameEvent.OnChallengePrepUpsell, this);
            GameEvents.Register(GameEvent.OnFaintFtuxFirstPanel, this);
        }

        private void OnDestroy()
        {
            GameEvents.Unregister(GameEvent.FTUX_SlotColor1, this);
            GameEvents.Unregister(GameEvent.FTUX_SlotColor2, this);
            GameEvents.Unregister(GameEvent.FTUX_SpecialInfoButton, this);
            GameEvents.Unregister(GameEvent.FTUX_SpecialInfoPopup, this);
            GameEvents.Unregister(GameEvent.FTUX_BoostEquip, this);
            GameEvents.Unregister(GameEvent.FTUX_TapStorePony, this);
            GameEvents.Unregister(GameEvent.OnChallengePrepUpsell, this);
            GameEvents.Unregister(GameEvent.OnFaintFtuxFirstPanel, this);
        }
        #endregion

        #region GameEvent Handling
        private void FTUX_SlotColor1(object sender, params object[] args)
        {
            Action<VoiceoverResource> callback = null;
            if (args.Length > 0)
            {
                callback = GetVOCallback(args[0]);
            }
            PlayVO(GetVoiceoverResource("FTUX_SLOT_COLOR1"), null, callback);
        }

        private void FTUX_SlotColor2(object sender, params object[] args)
        {
            Action<VoiceoverResource> callback = null;
            if (args.Length > 0)
            {
                callback = GetVOCallback(args[0]);
            }
            PlayVO(GetVoiceoverResource("FTUX_SLOT_COLOR2"), null, callback);
        }

        private void FTUX_SpecialInfoButton(object sender, params object[] args)
        {
            // With no argument, the special-ability voiceover plays. A present argument must be a
            // boxed bool, and false selects the boost info voiceover instead.
            bool isSpecialInfo = true;
            if (args.Length > 0)
            {
                isSpecialInfo = (bool)args[0];
            }

            if (isSpecialInfo)
            {
                PlayVO(GetVoiceoverResource("FTUX_SPECIAL_INFO_BUTTON"), null, null);
            }
            else
            {
                PlayVO(GetVoiceoverResource("FTUX_BOOST_INFO_BUTTON"), null, null);
            }
        }

        private void FTUX_SpecialInfoPopup(object sender, params object[] args)
        {
            Action<VoiceoverResource> callback = null;
            if (args.Length > 0)
            {
                callback = GetVOCallback(args[0]);
            }
            // Argument 0 supplies the callback and argument 1 the boost type. With fewer than two
            // arguments the type stays NONE, which has no table entry, so the generic popup
            // voiceover plays.
            eBoostType type = eBoostType.NONE;
            if (args.Length > 1)
            {
                // Argument 1 is turned into its ToString text and then converted by eBoostType's
                // explicit conversion from string.
                type = (eBoostType)args[1].ToString();
            }

            if (BOOST_INFO_VO_KEYS.ContainsKey(type))
            {
                PlayVO(GetVoiceoverResource(BOOST_INFO_VO_KEYS[type]), null, callback);
            }
            else
            {
                PlayVO(GetVoiceoverResource("FTUX_SPECIAL_INFO_POPUP"), null, callback);
            }
        }

        private void FTUX_BoostEquip(object sender, params object[] args)
        {
            PlayVO(GetVoiceoverResource("FTUX_BOOST_EQUIP"), null, null);
        }

        private void FTUX_TapStorePony(object sender, params object[] args)
        {
            if (args.Length > 0)
            {
                // Argument 0 must be a PackDefinitionData or null, and null plays nothing.
                // GetVoiceoverResourceForPack takes a string, so the pack's conversion to string
                // decides which tap voiceover is chosen.
                PackDefinitionData pack = (PackDefinitionData)args[0];

                if (pack != null)
                {
                    PlayVO(VoiceoverUtilities.GetVoiceoverResourceForPack(pack), null, null);
                }
            }
        }
        
        private void OnChallengePrepUpsell(object sender, params object[] args)
        {
            // UpsellType is checked for null first because ContainsKey throws on a null key. An
            // upsell type with no entry in DISCOUNT_VOS plays nothing.
            if (UpsellUtilities.UpsellType != null && VoiceoverUtilities.DISCOUNT_VOS.ContainsKey(UpsellUtilities.UpsellType))
            {
                PlayVO(GetVoiceoverResource(VoiceoverUtilities.DISCOUNT_VOS[UpsellUtilities.UpsellType]), null, null);
            }
        }

        private void OnFaintFtuxFirstPanel(object sender, params object[] args)
        {
            PlayVO(GetVoiceoverResource("FTUX_FAINTED_SINGLE_PONY"), null, null);
        }
        #endregion
    }
}
