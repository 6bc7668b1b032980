/*
 * A quest requirement that counts the game pieces reported to it, filtered by an optional id list
 * that is saved and loaded with the requirement. Each report that qualifies adds one to the
 * current total and recomputes the ratio against the target, clamped to 1. Nothing counts unless
 * every sub-requirement is met.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// Counts game pieces, one for each piece it is told of, limited to the listed piece ids (none
    /// listed: any piece).
    /// </summary>
    public class GamePieceRequirement : BaseQuestRequirement
    {
        private const string SAVE_KEY_GAME_PIECE_IDS = "GamePieceIds";

        private List<string> m_GamePieceIds = new List<string>();

        /// <summary>
        /// Leaves the id list empty, so any piece counts.
        /// </summary>
        public GamePieceRequirement()
        {

        }

        public GamePieceRequirement(Hashtable dataHashtable, int versionNumber) : base(dataHashtable, versionNumber)
        {

        }

        protected override string TargetLabel { get { return "Number of Game Pieces"; } }

        /// <summary>
        /// Expects the game piece as obj[0]; without one nothing is counted.
        /// </summary>
        public override void UpdateCompletionRatio(params object[] obj)
        {
            // The base update runs for every report, including the ones this requirement then
            // ignores.
            base.UpdateCompletionRatio(obj);

            // The "as" cast gives null when the first argument is not a game piece, so such
            // reports are ignored here without throwing.
            GamePieceBase gamePiece = (obj.Length > 0) ? (obj[0] as GamePieceBase) : null;
            if (gamePiece != null && AreAllSubRequirementsMet && (m_GamePieceIds.Count == 0 || m_GamePieceIds.Contains(gamePiece.Id)))
            {
                ++m_CurrentTotal;
                // With a target of 10, the fifth piece gives 5 / 10 = 0.5. Counting goes on past
                // the target, but the ratio stays at 1. A target of 0 divides to infinity, which
                // also clamps to 1.
                CompletionRatio = Mathf.Clamp01((float)m_CurrentTotal / m_RequirementTarget);
            }
        }

        public override Hashtable Serialize()
        {
            Hashtable hashtable = base.Serialize();
            // Saved as a new ArrayList, so the saved table does not share the live list.
            hashtable.Add(SAVE_KEY_GAME_PIECE_IDS, new ArrayList(m_GamePieceIds));
            return hashtable;
        }

        public override void Deserialize(Hashtable hashtable, int versionNumber)
        {
            base.Deserialize(hashtable, versionNumber);

            // Ids are appended, so deserializing into a requirement that already has ids keeps the
            // old ones as well.
            ArrayList gamePieceIds = hashtable[SAVE_KEY_GAME_PIECE_IDS] as ArrayList;
            if (gamePieceIds != null)
            {
                foreach (object gamePieceId in gamePieceIds)
                {
                    // ToString turns any stored value into an id; a null element would throw here.
                    m_GamePieceIds.Add(gamePieceId.ToString());
                }
            }
        }
    }
} // namespace PocketPonies.QuestSystem
