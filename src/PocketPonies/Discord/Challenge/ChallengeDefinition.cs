/*
 * Narrows the general challenge to a challenge against Discord. CreateChallenge sets it up with
 * the DISCORD NPC. CurrentMissionData is exposed again as DiscordMissionData so that
 * ChallengeModifier can read from it.
 */
using System.Collections.Generic;
using PocketPonies.Overworld;

namespace PocketPonies.Discord.Challenge
{
    /// <summary>
    /// A challenge against Discord: played as any challenge, its mission's data also hold the reward tiers.
    /// </summary>
    [System.Serializable]
    public class ChallengeDefinition : PocketPonies.Challenge.ChallengeDefinition
    {
        public new DiscordMissionData CurrentMissionData
        {
            // The "as" cast gives null when the mission data is not a DiscordMissionData, and
            // ChallengeModifier then throws NullReferenceException.
            get { return base.CurrentMissionData as DiscordMissionData; }
        }

        public eChallengeModifier ChallengeModifier
        {
            get { return CurrentMissionData.ChallengeModifier; }
        }

        /// <summary>
        /// Any MissionData is accepted here, but only a DiscordMissionData makes the modifier
        /// readable.
        /// </summary>
        public static ChallengeDefinition CreateChallenge(eLocationId locationId, MissionData missionData, List<string> selectedPonies, List<string> selectedBoosts)
        {
            ChallengeDefinition challenge = new ChallengeDefinition();
            challenge.Setup(locationId, eOverworldNPCId.DISCORD, missionData, selectedPonies, selectedBoosts);
            return challenge;
        }
    }
}
