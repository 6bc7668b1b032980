/*
 * Adds no behaviour to GamePieceRequirement; its type lets ChallengeStatistics update only
 * destroyed-piece requirements when a dead game piece is removed.
 */
using System.Collections;
using TelraTia.Extensions;
using PocketPonies.Challenge;

namespace PocketPonies.QuestSystem
{
    public class DestroyedGamePieceRequirement : GamePieceRequirement
    {
        public DestroyedGamePieceRequirement()
        {
            
        }

        public DestroyedGamePieceRequirement(Hashtable dataHashtable, int versionNumber) : base(dataHashtable, versionNumber)
        {

        }
    }
} // namespace PocketPonies.QuestSystem
