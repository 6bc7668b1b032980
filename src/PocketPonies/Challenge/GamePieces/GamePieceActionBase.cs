using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// An action a game piece carries out on the board: it gets its owner and data, is set up with the
    /// board, starts with DoAction and runs while ActionUpdate returns true.
    /// </summary>
    public abstract class GamePieceActionBase : MonoBehaviour
    {
        protected GamePieceBase m_Owner;

        public virtual void AssignData(GamePieceBase owner, GamePieceActionData actionData)
        {
            m_Owner = owner;
        }

        public virtual void Initialize(GameBoardInfo gameBoardInfo)
        {
        }

        public abstract void DoAction();

        public abstract bool ActionUpdate();
    }
}
