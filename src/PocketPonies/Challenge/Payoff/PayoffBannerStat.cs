/*
 * Shows one pony stat on the payoff banner as an animated stat bar that highlights changes. When a
 * new target differs from the current value, it tints the counter and plays a floating delta and
 * particles. On the first change for that stat it also shows a one-time narrated tutorial panel
 * whose dismissal is saved. On later changes it fires the same dismissed game event once the bar
 * animation finishes, so listeners receive that event on both paths.
 */
using Budge.Localization;

using System.Collections.Generic;

using UnityEngine;

using PocketPonies.UI;

namespace PocketPonies.Challenge.Payoff
{
    public class PayoffBannerStat : StatBar
    {
        enum eStatIds
        {
            HP, POWER, PROJECTILE
        }

        /// <summary>
        /// Together with the next dictionary, maps each eStatIds value to the strings handed to the
        /// tutorial panel: this one as the voice-over id, the next as the localized text key; every
        /// enum value has an entry.
        /// </summary>
        readonly Dictionary<eStatIds, string> LEVEL_UP_VO_DICTIONARY = new Dictionary<eStatIds, string>()
    {
        { eStatIds.HP, "LEVEL_UP_HP_INCREASE" },
        { eStatIds.POWER, "LEVEL_UP_POW_INCREASE" },
        { eStatIds.PROJECTILE, "LEVEL_UP_PROJ_INCREASE" }
    };

        readonly Dictionary<eStatIds, string> LEVEL_UP_LOCALIZED_KEY_DICTIONARY = new Dictionary<eStatIds, string>()
    {
        { eStatIds.HP, "LEVEL_UP_HP_INCREASE" },
        { eStatIds.POWER, "LEVEL_UP_POW_INCREASE" },
        { eStatIds.PROJECTILE, "LEVEL_UP_PROJ_INCREASE" }
    };

        private const string VISUAL_FTUX_SLIDE_IN_SFX = "MLPPP_LU_FTUXtxt";
        private const float VISUAL_FTUX_POSITION = -300f;
        private static readonly Color32 ON_STAT_CHANGED_COLOR = new Color32(255, 238, 51, 255);

        //--------------------------------------------------------------------------

        [SerializeField]
        [Header("Level up Components")]
        private SimpleFloatingCounter m_FloatingCounter;
        [SerializeField]
        private ParticleSystem m_StatChangeParticles;

        [Header("Stat Alignment")]
        [SerializeField]
        protected AlignToRenderer m_StatAlignment;

        /// <summary>
        /// Its enum name (for example "HP") is the key under which the save manager records that
        /// this stat's tutorial was played.
        /// </summary>
        [SerializeField]
        [Header("Level up VO ID")]
        private eStatIds m_StatID;

        [SerializeField]
        [Header("SFX")]
        private AudioClip m_StatUpSFX;

        //--------------------------------------------------------------------------

        private bool m_TriggerCallbackOnEnd;

        //--------------------------------------------------------------------------

        public override void SetTarget(int target, bool immediate = false)
        {
            if (target != CurrentValue)
            {
                // Becomes the non-full counter colour used by UpdateCounterColor while the bar
                // animates toward the changed value.
                m_DefaultCounterColor = ON_STAT_CHANGED_COLOR;
                // Shows the signed difference; for example current 12 and target 15 plays 3.
                m_FloatingCounter.Play(target - CurrentValue);
                m_StatChangeParticles.Play(true);

                // NOTE: Since this is a one time tutorial popup, it's state is being stored locally rather than the state machine.
                if (!SaveManager.Instance.HasPlayedStatVO(m_StatID.ToString()))
                {
                    // Shown only until the save manager records the stat as played;
                    // OnStatLevelUpVisualFTUXDismissed records it, so this branch runs once per
                    // stat.
                    SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER,
                                                                        LEVEL_UP_LOCALIZED_KEY_DICTIONARY[m_StatID],
                                                                        VISUAL_FTUX_POSITION,
                                                                        null,
                                                                        null,
                                                                        OnStatLevelUpVisualFTUXDismissed,
                                                                        GameEvent.OnLevelUpNewStat,
                                                                        this,
                                                                        VisualFtuxPanel.ePanelNarrator.TWILIGHT,
                                                                        null,
                                                                        LEVEL_UP_VO_DICTIONARY[m_StatID]);
                    AudioManager.Instance.PlaySFX(VISUAL_FTUX_SLIDE_IN_SFX);
                }
                else { m_TriggerCallbackOnEnd = true; }

                AudioManager.Instance.PlaySFX(m_StatUpSFX);
            }
            else
            {
                // An unchanged target resets the counter to white and applies it at once rather
                // than waiting for a value update.
                m_DefaultCounterColor = Color.white;
                UpdateCounterColor();
            }

            // Runs on both branches, after the colour is chosen, so the base animation uses the
            // new default colour.
            base.SetTarget(target, immediate);
        }

        protected override void OnValueUpdated(float currentRatio)
        {
            base.OnValueUpdated(currentRatio);

            if (m_StatAlignment != null) { m_StatAlignment.Realign(); }
        }

        protected override void UpdateCounter(float currentRatio)
        {
            // Floors the ratio scaled by MaxValue; for example ratio 0.5 with MaxValue 25 gives
            // 12.5, shown as 12.
            float value = currentRatio * MaxValue;
            int roundedValue = Mathf.FloorToInt(value);
            m_StatCounter.UpdateText(roundedValue.ToString());
        }

        //--------------------------------------------------------------------------

        protected override void OnDone()
        {
            base.OnDone();

            // Hack for the Pink VO Level Up Visual FTUX.
            if (m_TriggerCallbackOnEnd)
            {
                GameEvents.Fire(GameEvent.OnStatLevelUpVisualFTUXDismissed, this);
                // Cleared so a later OnDone without a new change does not fire the event again.
                m_TriggerCallbackOnEnd = false;
            }
        }

        //--------------------------------------------------------------------------

        private void OnStatLevelUpVisualFTUXDismissed()
        {
            // Recording completion first means the next change to this stat takes the OnDone event
            // path instead of showing the panel.
            SaveManager.Instance.CompletedNewStatVOFTUX(m_StatID.ToString());
            GameEvents.Fire(GameEvent.OnStatLevelUpVisualFTUXDismissed, this);
        }
    }
}
