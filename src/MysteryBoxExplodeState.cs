/*
 * Final box-opening state. On begin it stops the inactivity hint, restarts the explosion timeline,
 * fires the explosion and confetti, plays each payoff particle whose rarity list contains the box
 * type, and asks the context to show the reward. When the reward display reports done, a wait
 * timer starts, and UpdateState is what advances it. When the timer finishes, the flow either
 * jumps to a character dialog or plays the outro. After the outro it closes or reloads the view,
 * depending on whether MysteryBoxRewardManager still holds pony data. OnEnd stops every payoff
 * particle system.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

using PocketPonies;
using PocketPonies.Overworld;
using PocketPonies.MysteryBoxes;
using PocketPonies.Utilities;

public class MysteryBoxExplodeState : MysteryBoxTapState
{
    // ---------------------------------------------------
    // Private / Protected Members
    // ---------------------------------------------------

    [SerializeField, Header("Explode")]
    private PlayableDirector m_Animator;

    [SerializeField]
    private ParticleSystem m_Confetti;

    [SerializeField]
    private ParticleSystem m_Explosion;

    [SerializeField, Header("Extra Payoff")]
    private List<PayoffParticle> m_PayoffParticles;

    [SerializeField, Header("Outro")]
    private TimelineAnimationStarter m_OutroTimeline;
    [SerializeField, Header("Next Scene Reward")]
    private DioramaPonyRevealReward m_PonyReward;

    /// <summary>
    /// Advanced only from UpdateState, so the wait counts only while this state is updated. Its
    /// done callback is attached in OnRewardShowDone.
    /// </summary>
    private Timer m_WaitTime = new Timer(2f, false);

    /// <summary>
    /// Inspector entry pairing a particle system with the rarity ids, held as strings, that trigger
    /// it.
    /// </summary>
    [System.Serializable]
    private class PayoffParticle
    {
        [SerializeField]
        private ParticleSystem m_ParticleSystem;

        [SerializeField, TypeSafeEnum(typeof(ePocketPonyRarity))]
        private List<string> m_Rarities;

        public List<string> Rarities { get { return m_Rarities; } }

        public ParticleSystem ParticleSystem { get { return m_ParticleSystem; } }
    }

    // ---------------------------------------------------
    // Unity Methods
    // ---------------------------------------------------

    public override void OnBegin()
    {
        // The base OnBegin also calls RegisterTap, which this class overrides, so no tap button
        // handler is added here.
        base.OnBegin();

        m_MysterBoxRevealContext.StopInactivityHint();

        // Rewinds to 0 so the timeline replays from the start each time the state begins.
        m_Animator.time = 0;
        m_Animator.Play();

        m_MysterBoxRevealContext.ShowReward(OnRewardShowDone);

        m_Explosion.Play();

        m_Confetti.Play();

        for(int t_IndexParticle = 0; t_IndexParticle < m_PayoffParticles.Count; t_IndexParticle++)
        {
            // BoxType is matched against each entry's rarity strings. One entry can list several
            // rarities, and several entries can play at once.
            if(m_PayoffParticles[t_IndexParticle].Rarities.Contains(m_MysterBoxRevealContext.BoxType))
            {
                m_PayoffParticles[t_IndexParticle].ParticleSystem.Play();
            }
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        m_WaitTime.Update();
    }

    public override void OnEnd()
    {
        base.OnEnd();

        for(int t_IndexParticle = 0; t_IndexParticle < m_PayoffParticles.Count; t_IndexParticle++)
        {
            // Passes true so child particle systems stop too.
            m_PayoffParticles[t_IndexParticle].ParticleSystem.Stop(true);
        }
    }

    // ---------------------------------------------------
    // Protected / Private Methods
    // ---------------------------------------------------

    protected override void RegisterTap()
    {
        // Clears registered back button pressed from parent state.
        FlowManager.Instance.OnBackButtonPressed = null;
    }

    private void OnRewardShowDone()
    {
        m_WaitTime.m_OnDone = OnTimerDone;
        m_WaitTime.Start();
    }

    private void OnTimerDone()
    {
        // When exactly one pony is unlocked, the outro is skipped and the flow goes straight to a
        // character dialog.
        if(StoreUtilities.GetUnlockedPonies().Count == 1)
        {
            FlowConstants.GoToCharacterDialog(eLocationId.HALLWAY_1, eOverworldNPCId.TWILIGHT_SPARKLE);
        }
        else
        {
            m_OutroTimeline.Play(CloseView);
        }
    }

    private void CloseView()
    {
        // Clears the box setup before MysteryBoxPonyData is checked, and that check decides
        // between reloading and closing.
        MysteryBoxRewardManager.Instance.SetupMysteryBox(null);

        if(MysteryBoxRewardManager.Instance.MysteryBoxPonyData != null)
        { // If we need to repull for another pony we need to fade it away then reload the scene.
            SceneTransitionManager.Instance.ScreenWipeHide(Reload);
        }
        else
        { // Otherwise just reveal the pony we need to reveal.
            MysteryBoxRewardManager.Instance.AssignReward(m_MysterBoxRevealContext.PonyData.PonyId, m_PonyReward, true);

            // The CLOSE action is sent a payload with the single key MYSTERY_BOX_PONY_REVEAL
            // mapped to null.
            Dictionary<string, object> t_Data = new Dictionary<string, object>();
            t_Data.Add("MYSTERY_BOX_PONY_REVEAL", null);

            FlowManager.Instance.TriggerAction("CLOSE", t_Data, null, LoadSceneMode.Additive);
        }
    }

    private void Reload()
    {
        // Runs once the screen wipe has finished hiding, and then triggers RELOAD with no payload.
        MysteryBoxRewardManager.Instance.AssignReward(m_MysterBoxRevealContext.PonyData.PonyId, m_PonyReward, false);

        FlowManager.Instance.TriggerAction("RELOAD", null, null, LoadSceneMode.Additive);
    }
}
