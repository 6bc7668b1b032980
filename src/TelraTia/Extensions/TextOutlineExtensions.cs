using System.Collections;
using PocketPonies.Utilities;
using UnityEngine;

namespace TelraTia.Extensions
{
    /// <summary>
    /// TextOutline calls in extension form, handed on to FadeUtilities.
    /// </summary>
    public static class TextOutlineExtensions
    {
        /// <summary>
        /// Sets the text's alpha to textAlphaStart, then after delayBeforeFade seconds sets it and its
        /// outline to textAlphaTarget.
        /// </summary>
        public static IEnumerator FadeOutlineText(this TextOutline text, float textAlphaTarget, float textAlphaStart, float delayBeforeFade)
        {
            Color color = text.Text.color;
            color.a = textAlphaStart;
            text.Text.color = color;
            return FadeUtilities.FadeOutlineText(text, delayBeforeFade, textAlphaTarget, 0f);
        }
    }
}
