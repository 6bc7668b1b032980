/*
 * Holds cached string arrays of game id lists, an int modifier struct, and reflection that finds
 * every non-abstract type assignable to a type parameter across the loaded assemblies. Each cached
 * array is built from its source list on first read, some with a NONE entry first, and then kept
 * for the life of the process. The string-array ObtainTypeList builds on the list version and adds
 * a map from short name to assembly-qualified name.
 */
using PocketPonies.Matching;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PocketPonies.Utilities
{
    public static class EditorUtilities
    {
        private const string LEVELS_PREFAB_PATH = "/Resources/Configs/Levels";
        /// <summary>
        /// Each cache below stays null until its property is first read; later changes to the
        /// source lists are not picked up.
        /// </summary>
        private static string[] m_LocationIds = null;
        private static string[] m_NPCIds = null;
        private static string[] m_MasterIds = null;
        private static string[] m_ElementIds = null;
        private static string[] m_PonyIds = null;
        private static string[] m_PonyRarities = null;
        private static string[] m_QuestItemIds = null;
        private static string[] m_TimedEventIds = null;
        private static string[] m_ThemeIds = null;
        private static string[] m_ThemedHiddenItems = null;
        private static string[] m_DioramaIds = null;

        private static string[] LocationIds
        {
            get
            {
                if (m_LocationIds == null)
                {
                    m_LocationIds = new string[eLocationId.ALL.Count];
                    for (int index = 0; index < m_LocationIds.Length; index++)
                    {
                        m_LocationIds[index] = eLocationId.ALL[index];
                    }
                }
                return m_LocationIds;
            }
        }

        private static string[] NPCIds
        {
            get
            {
                if (m_NPCIds == null)
                {
                    // One slot larger than ALL, so index 0 holds NONE and every id moves up one
                    // place: three NPC ids give four entries.
                    m_NPCIds = new string[Overworld.eOverworldNPCId.ALL.Count + 1];
                    m_NPCIds[0] = Overworld.eOverworldNPCId.NONE;
                    for (int index = 1; index < m_NPCIds.Length; index++)
                    {
                        m_NPCIds[index] = Overworld.eOverworldNPCId.ALL[index - 1];
                    }
                }
                return m_NPCIds;
            }
        }

        private static string[] MasterIds
        {
            get
            {
                if (m_MasterIds == null)
                {
                    // Same layout as NPCIds, built over the masters list only.
                    m_MasterIds = new string[PocketPonies.Overworld.eOverworldNPCId.MASTERS.Count + 1];
                    m_MasterIds[0] = PocketPonies.Overworld.eOverworldNPCId.NONE;
                    for (int index = 1; index < m_MasterIds.Length; index++)
                    {
                        m_MasterIds[index] = PocketPonies.Overworld.eOverworldNPCId.MASTERS[index - 1];
                    }
                }
                return m_MasterIds;
            }
        }

        private static string[] ElementIds
        {
            get
            {
                if (m_ElementIds == null)
                {
                    // Copies eElementId.PRIORITY_ORDER, keeping its order.
                    m_ElementIds = new string[eElementId.PRIORITY_ORDER.Count];
                    for (int index = 0; index < m_ElementIds.Length; index++)
                    {
                        m_ElementIds[index] = eElementId.PRIORITY_ORDER[index];
                    }
                }
                return m_ElementIds;
            }
        }

        private static string[] PonyIds
        {
            get
            {
                if (m_PonyIds == null)
                {
                    // NONE comes first, then each pony id, as in NPCIds.
                    m_PonyIds = new string[ePocketPonyId.ALL.Count + 1];
                    m_PonyIds[0] = ePocketPonyId.NONE;
                    for (int index = 1; index < m_PonyIds.Length; index++)
                    {
                        m_PonyIds[index] = ePocketPonyId.ALL[index - 1];
                    }
                }
                return m_PonyIds;
            }
        }

        private static string[] PonyRarities
        {
            get
            {
                if (m_PonyRarities == null)
                {
                    // Sized for both lists. Priority-order rarities fill the front and themed
                    // rarities follow, with index carrying on across both loops. Two regular and
                    // three themed rarities give five entries, with the themed ones at 2 to 4.
                    m_PonyRarities = new string[ePocketPonyRarity.PRIORITY_ORDER.Count + ePocketPonyRarity.THEMED_RARITIES.Count];

                    int index = 0;
                    for (int eventIndex = 0; eventIndex < ePocketPonyRarity.PRIORITY_ORDER.Count; eventIndex++, index++)
                    {
                        m_PonyRarities[index] = ePocketPonyRarity.PRIORITY_ORDER[eventIndex];
                    }

                    for (int themeIndex = 0; themeIndex < ePocketPonyRarity.THEMED_RARITIES.Count; themeIndex++, index++)
                    {
                        m_PonyRarities[index] = ePocketPonyRarity.THEMED_RARITIES[themeIndex];
                    }

                }
                return m_PonyRarities;
            }
        }

        private static string[] QuestItemIds
        {
            get
            {
                if (m_QuestItemIds == null)
                {
                    m_QuestItemIds = new string[eQuestItem.ALL.Count];
                    for (int index = 0; index < m_QuestItemIds.Length; index++)
                    {
                        m_QuestItemIds[index] = eQuestItem.ALL[index];
                    }
                }
                return m_QuestItemIds;
            }
        }

        private static string[] TimedEventIds
        {
            get
            {
                if (m_TimedEventIds == null)
                {
                    m_TimedEventIds = new string[eTimedEvent.ALL.Count];
                    for (int index = 0; index < m_TimedEventIds.Length; index++)
                    {
                        m_TimedEventIds[index] = eTimedEvent.ALL[index];
                    }
                }
                return m_TimedEventIds;
            }
        }

        private static string[] DioramaIds
        {
            get
            {
                if (m_DioramaIds == null)
                {
                    m_DioramaIds = new string[eSaddlebagDiorama.DIORAMA_ORDER_LIST.Count];
                    for (int index = 0; index < m_DioramaIds.Length; index++)
                    {
                        m_DioramaIds[index] = eSaddlebagDiorama.DIORAMA_ORDER_LIST[index];
                    }
                }
                return m_DioramaIds;
            }
        }

        private static string[] ThemeIds
        {
            get
            {
                if (m_ThemeIds == null)
                {
                    m_ThemeIds = new string[PocketPonies.ThemedEvent.eEventTheme.ALL.Count + 1];
                    m_ThemeIds[0] = PocketPonies.ThemedEvent.eEventTheme.NONE;
                    // Runs one short of the array length and writes at index + 1, so slot 0 keeps
                    // NONE and ALL fills the rest.
                    for (int index = 0; index < m_ThemeIds.Length - 1; index++)
                    {
                        m_ThemeIds[index + 1] = PocketPonies.ThemedEvent.eEventTheme.ALL[index];
                    }
                }
                return m_ThemeIds;
            }
        }

        private static string[] ThemedHiddenItems
        {
            get
            {
                if (m_ThemedHiddenItems == null)
                {
                    m_ThemedHiddenItems = new string[eThemeHiddenItems.ALL.Count];
                    for (int index = 0; index < m_ThemedHiddenItems.Length; index++)
                    {
                        m_ThemedHiddenItems[index] = eThemeHiddenItems.ALL[index];
                    }
                }
                return m_ThemedHiddenItems;
            }
        }

        /// <summary>
        /// An int modifier that either replaces a value or adds to it, with the mode chosen by
        /// Reset. Because this is a struct, Reset only changes the copy it is called on.
        /// </summary>
        public struct sIntValue
        {
            /// <summary>
            /// Only the constructor sets this, and it sets it to true.
            /// </summary>
            public bool IsModifiable { get; private set; }
            public int Value { get; private set; }


            bool m_IsFixedValue;
            string m_FixedValueLabel;
            int m_FixedValueMin;
            string m_VariableValueLabel;

            /// <summary>
            /// Starts in additive mode with Value 0.
            /// </summary>
            public sIntValue(string fixedValueLabel, string variableValueLabel, int fixedValueMin = 0)
            {
                this.IsModifiable = true;
                this.Value = 0;
                this.m_IsFixedValue = false;
                m_FixedValueLabel = fixedValueLabel;
                this.m_FixedValueMin = fixedValueMin;
                this.m_VariableValueLabel = variableValueLabel;
            }

            public void Reset(bool isFixedValue)
            {
                this.m_IsFixedValue = isFixedValue;
                this.Value = 0;
            }

            /// <summary>
            /// In fixed mode, value is replaced by Value when IsModifiable is set; in additive
            /// mode, Value is added to it. With value 7 and Value 0, fixed mode gives 0 and
            /// additive mode keeps 7.
            /// </summary>
            public void Apply(ref int value)
            {
                if (m_IsFixedValue)
                {
                    if (IsModifiable)
                    {
                        value = this.Value;
                    }
                }
                else
                {
                    value = value + this.Value;
                }
            }
        }

        /// <summary>
        /// Fills allowableTypes with the short names of every non-abstract type assignable to T and
        /// maps each name to its assembly-qualified name. A null map is created. The scan reruns
        /// when the array is null, force is set, or the map's count differs from the array length;
        /// otherwise both are kept.
        /// </summary>
        public static void ObtainTypeList<T>(ref string[] allowableTypes, ref Dictionary<string, string> typeNameToAssemblyName, bool force = false) where T : class
        {
            if (typeNameToAssemblyName == null)
            {
                typeNameToAssemblyName = new Dictionary<string, string>();
            }

            if (allowableTypes == null || force || typeNameToAssemblyName.Count != allowableTypes.Length)
            {
                List<Type> types = new List<Type>();
                EditorUtilities.ObtainTypeList<T>(ref types, true);

                typeNameToAssemblyName.Clear();
                foreach (Type type in types)
                {
                    // Dictionary.Add throws when two types share a short name, because the name is
                    // the key.
                    typeNameToAssemblyName.Add(type.Name, type.AssemblyQualifiedName);
                }

                // The array comes from the map's keys, so its length matches the map's count for
                // the check above.
                allowableTypes = typeNameToAssemblyName.Keys.ToArray();
            }
        }

        /// <summary>
        /// A null list is created and always filled. A list passed without force is returned as it
        /// is, even if empty.
        /// </summary>
        public static void ObtainTypeList<T>(ref List<Type> types, bool force = false) where T : class
        {
            if (types == null)
            {
                types = new List<Type>();
                force = true;
            }

            if (force)
            {
                types.Clear();

                // Searches every assembly loaded in the current AppDomain, so types in assemblies
                // not yet loaded are missed.
                var query = from domainAssembly in AppDomain.CurrentDomain.GetAssemblies()
                            from assemblyType in domainAssembly.GetTypes()
                            where typeof(T).IsAssignableFrom(assemblyType)
                            select assemblyType;

                Type[] derivedClassTypes = query.ToArray();
                foreach (Type type in derivedClassTypes)
                {
                    // IsAbstract is also true for interfaces, so T is left out when it is an
                    // interface, as are abstract classes.
                    if (!type.IsAbstract)
                    {
                        types.Add(type);
                    }
                }
            }
        }
    }
}
