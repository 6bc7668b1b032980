/*
 * Draws an immediate-mode progress bar: a black strip holding a blue fill whose width follows the
 * ratio, with text centred on top. Styles and their 1x1 textures are built on first use and cached
 * in static fields. Draw must be called from OnGUI, where GUILayout and GUI.skin are available.
 */
using UnityEngine;

namespace TelraTia.AssetDownloader.Debugging
{
    public static class ProgressBar
    {
        private const float PADDING_MODIFIER = 0.96875f;

        private static GUIStyle m_BackStyle;
        private static GUIStyle m_FillStyle;
        private static GUIStyle m_TextStyle;
        private static Texture2D m_BackgroundTexture;
        private static Texture2D m_FillTexture;

        private static GUIStyle BackStyle
        {
            get
            {
                if(m_BackStyle == null)
                {
                    m_BackStyle = new GUIStyle();
                    m_BackStyle.normal.background = BackgroundTexture;
                }
                return m_BackStyle;
            }
        }

        private static GUIStyle FillStyle
        {
            get
            {
                if(m_FillStyle == null)
                {
                    m_FillStyle = new GUIStyle();
                    m_FillStyle.normal.background = FillTexture;
                    m_FillStyle.alignment = TextAnchor.MiddleCenter;
                }
                return m_FillStyle;
            }
        }

        private static GUIStyle TextStyle
        {
            get
            {
                if(m_TextStyle == null)
                {
                    m_TextStyle = new GUIStyle(GUI.skin.label);
                    m_TextStyle.alignment = TextAnchor.MiddleCenter;
                    m_TextStyle.fontSize = 16;
                }
                return m_TextStyle;
            }
        }

        private static Texture2D BackgroundTexture
        {
            get
            {
                if(m_BackgroundTexture == null)
                {
                    // The style stretches a 1x1 texture into a flat colour. Apply uploads the
                    // pixel set on the line before; without it the colour would not show.
                    m_BackgroundTexture = new Texture2D(1, 1);
                    m_BackgroundTexture.SetPixel(0, 0, Color.black);
                    m_BackgroundTexture.Apply();
                }
                return m_BackgroundTexture;
            }
        }

        private static Texture2D FillTexture
        {
            get
            {
                if(m_FillTexture == null)
                {
                    m_FillTexture = new Texture2D(1, 1);
                    m_FillTexture.SetPixel(0, 0, Color.blue);
                    m_FillTexture.Apply();
                }
                return m_FillTexture;
            }
        }

        /// <summary>
        /// Ratio is clamped to 0..1. With the default 1024x768 and ratio 0.5, the fill is 1024 *
        /// 0.96875 * 0.5 = 496 wide and 768 / 25 = 30.72 high. FlexibleSpace fills the rest of the
        /// row, so the black background shows behind the unfilled part.
        /// </summary>
        public static void Draw(float ratio, string text = "", float screenWidth = 1024, float screenHeight = 768)
        {
            ratio = Mathf.Clamp01(ratio);
            using(new GUILayout.HorizontalScope(BackStyle))
            {
                GUILayout.Box(string.Empty, FillStyle, GUILayout.Width(screenWidth * PADDING_MODIFIER * ratio),
                                                        GUILayout.Height(screenHeight / 25));
                GUILayout.FlexibleSpace();
            }
            // Read after the horizontal scope closes, so the rect covers the whole bar and the
            // label is centred over it rather than over the fill.
            var lastRect = GUILayoutUtility.GetLastRect();
            GUI.Label(lastRect, text, TextStyle);
        }
    }
}
