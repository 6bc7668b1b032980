using PocketPonies.Challenge;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The one-pony rule of a Discord challenge: the first time the pony shelf settles, its panel
    /// tells the player that a single pony goes into this challenge.
    /// </summary>
    public class SinglePonyContext : MonoBehaviour
    {
        [SerializeField] private GameObject m_Panel = null;

        private bool m_IsSinglePony;
        private bool m_HasStarted;

        public void Initialize(ChallengeDefinition challengeDefinition)
        {
            Discord.Challenge.ChallengeDefinition discordDefinition = challengeDefinition as Discord.Challenge.ChallengeDefinition;
            m_IsSinglePony = discordDefinition != null && discordDefinition.ChallengeModifier == eChallengeModifier.ONE_PONY;
            m_HasStarted = false;
            m_Panel.SetActive(false);
        }

        public void StartContext()
        {
            if (m_IsSinglePony && !m_HasStarted)
            {
                m_HasStarted = true;
                m_Panel.SetActive(true);
            }
        }
    }
}
