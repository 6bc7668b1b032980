/*
 * Loads voiceover resources by key from Resources folders. Also holds the table that maps upsell
 * types to voiceover keys and chooses the tap voiceover for a store pack. Every lookup goes
 * through GetVoiceoverResource, which logs a warning and returns null when no asset matches, so
 * callers receive null for unknown keys.
 */
using TelraTia.Voiceovers.VoiceoverResources;
using System.Collections.Generic;

using UnityEngine;

namespace PocketPonies.Utilities
{
    public static class VoiceoverUtilities
    {
        private const string PATH_SINGLE_VOICEOVER = "Voiceovers/";
        private const string NOT_FOUND_WARNING = " voiceover resources was not found.";

        /// <summary>
        /// Keys are the string forms of the upsell enum values, so the table can be indexed
        /// directly with the string upsell type kept by UpsellUtilities.
        /// </summary>
        public static readonly Dictionary<string, string> DISCOUNT_VOS = new Dictionary<string, string>()
        {
            { eUpsellType.BUY_NOW.ToString(), "UPSELL_COLLECTION_2" },
            { eUpsellType.DISCOUNT_25.ToString(), "UPSELL_COLLECTION_25OFF" },
            { eUpsellType.DISCOUNT_50.ToString(), "UPSELL_COLLECTION_50OFF" },
            { eUpsellType.DISCOUNT_75.ToString(), "UPSELL_COLLECTION_75OFF" },
            { eUpsellType.DISCOUNT.ToString(), "UPSELL_COLLECTION_1" }
        };

        #region Static Methods
        public static VoiceoverResource GetVoiceoverResource(string voiceoverKey)
        {
            // The key is appended to the Voiceovers/ prefix; for example, FTUX_BOOST_EQUIP loads
            // the VoiceoverResource at Voiceovers/FTUX_BOOST_EQUIP. Resources.Load returns null
            // when nothing of that type is there.
            VoiceoverResource voiceoverResource = Resources.Load<VoiceoverResource>(PATH_SINGLE_VOICEOVER + voiceoverKey);
            if (voiceoverResource == null)
            {
                Debug.LogWarning(voiceoverKey + NOT_FOUND_WARNING);
            }
            return voiceoverResource;
        }

        public static VoiceoverResource GetVoiceoverResourceForPack(string pack)
        {
            string voiceoverKey = string.Empty;
            // A pack other than the three known ones is not special-cased: the key stays empty and
            // is still passed to GetVoiceoverResource.
            if(pack == PackDefinitionData.STARTER_PACK)
            {
                voiceoverKey = "PONIES_SCREEN_TAP_STARTER";
            }
            else if (pack == PackDefinitionData.BOOSTER_PACK)
            {
                voiceoverKey = "PONIES_SCREEN_TAP_BOOSTER";
            }
            else if (pack == PackDefinitionData.MASTER_PACK)
            {
                voiceoverKey = "PONIES_SCREEN_TAP_MASTER";
            }
            return GetVoiceoverResource(voiceoverKey);
        }
        #endregion
    }
}
