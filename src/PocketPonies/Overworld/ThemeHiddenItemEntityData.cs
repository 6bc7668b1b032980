using System;
using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// A hidden item of a themed event: it is there only while its item is the active theme item.
    /// </summary>
    [Serializable]
    public class ThemeHiddenItemEntityData : EntityData
    {
        [SerializeField]
        private eThemeHiddenItems m_ThemeItem;

        public eThemeHiddenItems ThemeItem { get { return m_ThemeItem; } }
    }
}
