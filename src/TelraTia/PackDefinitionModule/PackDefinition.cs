/*
 * Loads the pack table once, when the singleton initializes, and answers lookups by pack name or
 * by item id with linear searches over the loaded packs.
 */
using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;

namespace TelraTia.PackDefinitionModule
{
    /// <summary>
    /// The store's packs, from Resources/Configs/PackDefinition.json (pack name: [item ids]).
    /// </summary>
    public class PackDefinition : Singleton<PackDefinition>
    {
        private const string JSON_PATH = "Configs/PackDefinition";

        private readonly List<Pack> m_Packs = new List<Pack>();

        public Pack GetPack(string packName)
        {
            return m_Packs.Find(pack => pack.Name == packName);
        }

        /// <summary>
        /// The first pack that holds the item, else null.
        /// </summary>
        public Pack GetPackForItem(string itemId)
        {
            return m_Packs.Find(pack => pack.Items.Contains(itemId));
        }

        protected override void Initialize()
        {
            base.Initialize();
            TextAsset json = Resources.Load<TextAsset>(JSON_PATH);
            // A missing asset gives an empty table, which means no packs and every lookup returns
            // null.
            Hashtable packs = json == null ? new Hashtable() : json.text.hashtableFromJson();
            foreach (DictionaryEntry entry in packs)
            {
                List<string> items = new List<string>();
                // Each value must be a JSON array; any other value makes this cast throw.
                foreach (object item in (ArrayList)entry.Value)
                {
                    items.Add(item.ToString());
                }
                // Packs are added in the Hashtable's enumeration order, not the file's order, so
                // the file does not decide which pack counts as first for a shared item.
                m_Packs.Add(new Pack(entry.Key.ToString(), items));
            }
        }
    }
}
