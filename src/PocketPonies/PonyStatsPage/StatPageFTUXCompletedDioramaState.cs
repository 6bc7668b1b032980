/*
 * Runs the stat page FTUX step shown after a diorama is completed. OnBegin clears the first-time
 * flag and moves the centred page's XP bar and double-XP text just past the top HUD in z. It also
 * fades in a dark overlay and shows a Twilight-narrated panel. UpdateState counts 1.7s and then
 * pulses the XP bar once. The panel's callbacks fade the overlay out and, in OnVODone, put the
 * positions and font back and mark the step done. The flow then moves to END_STATE.
 */
using PocketPonies.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.PonyStatsPage
{
    public class StatPageFTUXCompletedDioramaState : StatPageFTUXState
    {
        private const string CHEST_FTUX_KEY = "FTUX_BONUS_CHEST_UNLOCKED";
        private const float VISUAL_FTUX_DISPLAY_HEIGHT = -350.0f;
        private const float DARK_OVERLAY_ALPHA = 0.6f;
        private const float DARK_OVERLAY_FADE_TIME = 0.5f;
        private const float Z_OFFSET = 20.0f;
        private const float TIME_BEFORE_XPBAR_PULSE = 1.7f;

        [SerializeField]
        private PocketPonies.PonyStatsPage.StatPageScrollItemController m_Scroller;

        [SerializeField]
        private Renderer m_DarkOverlay;

        private PocketPonies.PonyStatsPage.StatPage m_Pony;

        private TextMesh m_DescriptionTextMesh;

        private Vector3 m_InitialXpBarPosition;

        private Vector3 m_InitialTextPosition;

        /// <summary>
        /// A timer in seconds, where −1 means idle. OnBegin sets it to 0, UpdateState adds
        /// deltaTime each frame, and at 1.7 or more it fires one counted pulse and goes back to −1.
        /// </summary>
        private float m_Ratio = -1;

        public override void UpdateState()
        {
            base.UpdateState();
            if (m_Ratio > -1)
            {
                m_Ratio += Time.deltaTime;
                if (m_Ratio >= TIME_BEFORE_XPBAR_PULSE)
                {
                    m_Ratio = -1;
                    m_Pony.XPBar.Pulse.CountedPulse(2f, null, 2f);
                }
            }
        }

        public override void OnBegin()
        {
            base.OnBegin();
            SaveManager.Instance.FirstTimeDioramaComplete = false;
            List<PocketPonies.PonyStatsPage.StatPage> statPages = new List<PocketPonies.PonyStatsPage.StatPage>();
            m_Scroller.ItemContainersParent.GetComponentsInChildren(true, statPages);
            m_Pony = m_Scroller.CentredStatPage;
            // The original world positions are saved so OnVODone can restore them. With the HUD at
            // z 0, the bar and the text move to z −20.
            var position = m_InitialXpBarPosition = m_Pony.XPBar.transform.position;
            position.z = SingletonComponent<TopHUDController>.Instance.TopHUDPanel.transform.position.z - Z_OFFSET;
            m_Pony.XPBar.transform.position = position;
            position = m_InitialTextPosition = m_Pony.DoubleXpDescription.transform.position;
            position.z = SingletonComponent<TopHUDController>.Instance.TopHUDPanel.transform.position.z - Z_OFFSET;
            m_Pony.DoubleXpDescription.transform.position = position;
            m_DescriptionTextMesh = m_Pony.DoubleXpDescription.GetComponent<TextMesh>();
            m_DescriptionTextMesh.fontStyle = FontStyle.Bold;
            position = m_DarkOverlay.transform.position;
            // The overlay goes to HUD z −19, one unit past the bar and text in z, so it lies
            // between them and the HUD.
            position.z = SingletonComponent<TopHUDController>.Instance.TopHUDPanel.transform.position.z - Z_OFFSET + 1;
            m_DarkOverlay.transform.position = position;
            m_Ratio = 0;
            m_DarkOverlay.enabled = true;
            // The alpha is reset to 0 first so the fade always runs from transparent up to 0.6
            // over 0.5s.
            FadeUtilities.SetRendererAlpha(m_DarkOverlay, 0);
            StartCoroutine(FadeUtilities.FadeRenderer(m_DarkOverlay, DARK_OVERLAY_ALPHA, DARK_OVERLAY_FADE_TIME));
            // FadeOutDarkOverlay and OnVODone are handed to the panel as callbacks. The step does
            // not finish until OnVODone runs.
            SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, CHEST_FTUX_KEY, VISUAL_FTUX_DISPLAY_HEIGHT, null, FadeOutDarkOverlay, OnVODone,
                GameEvent.FTUX_StatPageDoubleXp, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT);
        }

        public override string GetNextStateId()
        {
            return eStatPageFTUXStateId.END_STATE;
        }

        private void OnVODone()
        {
            m_DescriptionTextMesh.fontStyle = FontStyle.Normal;
            // Stops the pulse in case the voice-over ends while it is still going.
            m_Pony.XPBar.Pulse.Stop();
            m_Pony.XPBar.transform.position = m_InitialXpBarPosition;
            m_Pony.DoubleXpDescription.transform.position = m_InitialTextPosition;
            m_IsDone = true;
        }

        private void FadeOutDarkOverlay()
        {
            StartCoroutine(FadeUtilities.FadeRenderer(m_DarkOverlay, 0, DARK_OVERLAY_FADE_TIME));
        }
    }
}
