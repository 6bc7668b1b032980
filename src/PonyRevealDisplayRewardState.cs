/*
 * Shows the pony and its rarity plate together and decides when the reveal is finished. For a new
 * pony it also plays the XP bar and waits for that to end. For a duplicate it finishes when the
 * plate is done and names DUPLICATE_PONY as the next state.
 */
using UnityEngine;

public class PonyRevealDisplayRewardState : PonyRevealState
{
    // ---------------------------------------------------
    // Private / Protected Members
    // ---------------------------------------------------

    [SerializeField]
    private TimelineAnimationStarter m_XPBarAnimation;

    // ---------------------------------------------------
    // Unity Methods
    // ---------------------------------------------------

    protected override void Start()
    {
        base.Start();

        // The XP bar starts hidden and is shown only for new ponies.
        m_XPBarAnimation.gameObject.SetActive(false);
    }

    public override void OnBegin()
    {
        base.OnBegin();

        m_PonyRevealContext.Pony.Show();
        m_PonyRevealContext.RarityPlate.Show(OnRarityPlateRevealDone);

        if(!m_PonyRevealContext.IsDuplicatePony)
        {
            m_XPBarAnimation.gameObject.SetActive(true);
            m_XPBarAnimation.Play(OnXPAnimationDone);
        }
    }

    // ---------------------------------------------------
    // Public Methods
    // ---------------------------------------------------

    public override string GetNextStateId()
    {
        if(m_PonyRevealContext.IsDuplicatePony)
        {
            return ePonyRevealStateId.DUPLICATE_PONY;
        }

        // Non-duplicates give no next state id; only a duplicate leads on to another state.
        return null;
    }

    private void OnRarityPlateRevealDone()
    {
        // Should only continue the state when there is a duplicate pony.
        // Otherwise the state waits for the xp bar to finish too.
        if (m_PonyRevealContext.IsDuplicatePony)
        {
            m_IsDone = true;
        }
    }

    private void OnXPAnimationDone()
    {
        // Subscribed only for new ponies, so this ends the state only on that path.
        m_IsDone = true;
    }
}
