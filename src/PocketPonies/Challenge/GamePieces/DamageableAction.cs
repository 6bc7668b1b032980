/*
 * Base for game piece actions that need the owner's damage data. After the base setup,
 * m_DamageData is taken from the owner if it implements IDamageable, and stays null otherwise.
 */
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    public class DamageableAction<T> : GamePieceAction<T> where T : GamePieceActionData
    {
        protected DamageableProgressionData m_DamageData;

        #region Base Overrides
        public override void Initialize(GameBoardInfo gameBoardInfo)
        {
            base.Initialize(gameBoardInfo);

            IDamageable asDamageable = m_Owner as IDamageable;
            if (asDamageable != null)
            {
                m_DamageData = asDamageable.DamageableData;
            }
        }
        #endregion
    }
}
