/*
 * Loads every pony's special ability once, when the singleton initializes, and finds abilities by
 * pony. Each entry of the config's SPECIAL_ABILITIES array becomes a SpecialAbilityData. If the
 * value is missing or is not a list, the list stays empty and every lookup returns null.
 */
using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;

namespace PocketPonies.Challenge.SpecialAbility
{
    /// <summary>
    /// The ponies' special abilities, read from Configs/SpecialAbilities (a "SPECIAL_ABILITIES" list).
    /// </summary>
    public class SpecialAbilityDataManager : Singleton<SpecialAbilityDataManager>
    {
        private const string JSON_FILE_NAME = "SpecialAbilities";
        private const string JSON_KEY_SPECIAL_ABILITIES = "SPECIAL_ABILITIES";

        private readonly List<SpecialAbilityData> m_SpecialAbilities = new List<SpecialAbilityData>();

        /// <summary>
        /// The pony's ability, or null when it has none.
        /// </summary>
        public SpecialAbilityData GetPonySpecialAbility(ePocketPonyId ponyId)
        {
            // Find returns the first match, so if two entries share a pony, the later one is never
            // returned.
            return m_SpecialAbilities.Find(ability => ability.PonyId == ponyId);
        }

        protected override void Initialize()
        {
            base.Initialize();

            JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.Initialize(JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true));
            // The "as" cast gives null for a missing key or a value that is not an ArrayList, and
            // that case is skipped below.
            ArrayList abilities = jsonFile.GetObjectValue(JSON_KEY_SPECIAL_ABILITIES) as ArrayList;
            if (abilities != null)
            {
                // The foreach casts each element to Hashtable, so an element of another type
                // throws InvalidCastException.
                foreach (Hashtable ability in abilities)
                {
                    m_SpecialAbilities.Add(new SpecialAbilityData(ability));
                }
            }
            // The JSONFile is a ScriptableObject created just for reading, and it is destroyed
            // once the abilities are built.
            Destroy(jsonFile);
        }
    }
}
