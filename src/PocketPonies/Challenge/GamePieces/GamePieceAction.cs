/*
 * Typed layer over GamePieceActionBase. AssignData hands the owner and data to the base, then
 * casts the data to T through SetData, so data of another type leaves Data null. DoAction does
 * nothing here, and ActionUpdate reports no work left.
 */
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    public class GamePieceAction<T> : GamePieceActionBase where T : GamePieceActionData
    {
        [ReadOnly]
        [SerializeField]
        private T m_ActionData;

        protected T Data
        {
            get
            {
                return m_ActionData;
            }
        }

        public override void AssignData(GamePieceBase owner, GamePieceActionData actionData)
        {
            base.AssignData(owner, actionData);
            SetData(actionData as T);
        }

        public override void DoAction() { }
        public override bool ActionUpdate() { return false; }

        protected virtual void SetData(T actionData)
        {
            m_ActionData = actionData;
        }
    }
}
