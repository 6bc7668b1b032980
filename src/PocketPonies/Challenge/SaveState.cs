using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.GamePieces.States;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// What is kept of a challenge or its prep while the player is away from it (a popup, the store,
    /// a revive): the definition, and for a battle each pony's state and the turn's (waves, pieces,
    /// clock), so the view can restore it.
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
        /// The payoff of the challenge, kept so its screen can be rebuilt when it is come back to.
        /// </summary>
        public Payoff.ChallengePayoffDefinition Payoff;
        /// <summary>
        /// The battle's turn; null until the battle was saved.
        /// </summary>
        public TurnContextInfo Turn;

        /// <summary>
        /// One pony of the battle: its slot, health and special gauge.
        /// </summary>
        public class PonyInfo : ScriptableObject
        {
            public PonySlot PonySlot;
            public int Hp;
            public float SpecialRatio;
        }

        /// <summary>
        /// The turn of a battle: where the level is, the move under way, the clock, the pieces destroyed
        /// and damaged by wave, and the pieces on, above and coming onto the board.
        /// </summary>
        public class TurnContextInfo : ScriptableObject
        {
            public eTurnStateId StateId = eTurnStateId.PLAYER_TURN_STATE;
            public int RowIndex;
            public int PreviousRowIndex;
            public float DistanceToMove;
            public float CurrentDistanceMoved;
            public float TimeUntilNextWave;
            public int PreviousNumRowsMoved;
            public int ReviveWaveIndex;
            public float TimerTimeLeft;
            public Dictionary<int, List<Vector2Int>> DestroyedGamePieces = new Dictionary<int, List<Vector2Int>>();
            public Dictionary<int, Dictionary<Vector2Int, int>> DamagedGamePieces = new Dictionary<int, Dictionary<Vector2Int, int>>();
            public List<GamePieceInfo> ActiveGamePieces = new List<GamePieceInfo>();
            public List<GamePieceInfo> SpawningGamePieces = new List<GamePieceInfo>();
            public List<GamePieceInfo> PushedBackGamePieces = new List<GamePieceInfo>();
        }

        /// <summary>
        /// One piece: what it is (its level info), its element, where it stands and its health.
        /// </summary>
        public class GamePieceInfo : ScriptableObject
        {
            public string Id;
            public GamePieceLevelInfo LevelInfo;
            public eElementId Element;
            public Vector3 Position;
            public int Health;
        }
    }
}
