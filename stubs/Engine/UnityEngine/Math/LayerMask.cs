// Stand-in for UnityEngine.LayerMask (Unity engine), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers plus the layer names the game uses (layer 8 is left unnamed:
        // BoostSequence sets layer 8 by number).
        private static readonly Dictionary<int, string> s_Layers = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" },
            { 9, "Screenshot" }, { 10, "TextOutline" }, { 11, "GUI" }, { 12, "IgnoreScreenshotLayer" },
            { 13, "KillZone" },
        };

        private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

        // -1 when no layer has that name.
        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> layer in s_Layers)
                if (layer.Value == layerName) return layer.Key;
            return -1;
        }

        // Empty string when the layer has no name.
        public static string LayerToName(int layer) => s_Layers.TryGetValue(layer, out string name) ? name : "";

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
