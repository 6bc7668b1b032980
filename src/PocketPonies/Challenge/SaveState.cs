using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// What is kept of a challenge or its prep while the player is away from it (a popup, the store,
    /// a revive): the definition, and for a battle each pony's state, so the view can restore it.
    /// </summary>
    public class SaveState : ScriptableObject
    {
        public ChallengeDefinition Challenge;
        /// <summary>
        /// The pony the prep scrolls to on return; NONE when there is none.
        /// </summary>
        public ePocketPonyId RedirectPony = ePocketPonyId.NONE;
        /// <summary>
        /// The fainted pony a call for backup was opened for.
        /// </summary>
        public string CallForBackupId = string.Empty;
        public List<PonyInfo> Ponies = new List<PonyInfo>();

        /// <summary>
        /// One pony of the battle: its slot, health and special gauge.
        /// </summary>
        public class PonyInfo : ScriptableObject
        {
            public PonySlot PonySlot;
            public int Hp;
            public float SpecialRatio;
        }
    }
}
