using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// A piece that gives a currency when a shot touches it (the shot goes on through): it is worth its
    /// pack's amount of the currency, both set by its parameters ("CurrencyType", "PackName") or by the
    /// kind of pickup. Collecting it tells the game what was collected and plays its collection effects.
    /// </summary>
    public class Pickup<T> : GamePieceBase where T : PickupData
    {
        #region Constants
        public const string PARAM_CURRENCY_TYPE = "CurrencyType";
        public const string PARAM_PACK_NAME = "PackName";
        #endregion

        #region Serialized Members
        [Header("Pickup")]
        [SerializeField]
        protected List<CollectionEffect> m_CollectionEffects = new List<CollectionEffect>();
        #endregion

        #region Members
        protected Type m_CurrencyType;
        protected string m_PackName = string.Empty;
        protected int m_Value;
        #endregion

        public int Value { get { return m_Value; } }

        #region Public Methods
        public override void Initialize(GameBoardInfo gameBoardInfo, GamePieceLevelInfo gamePieceLevelInfo)
        {
            base.Initialize(gameBoardInfo, gamePieceLevelInfo);

            if (gamePieceLevelInfo.Parameters != null)
            {
                ParseParameters(gamePieceLevelInfo.Parameters);
            }
            SetValue();

            for (int i = 0; i < m_CollectionEffects.Count; ++i)
            {
                m_CollectionEffects[i].Initialize(this);
            }
        }

        public override void CopyFrom(GamePieceBase gamePiece)
        {
            base.CopyFrom(gamePiece);
            Pickup<T> pickup = gamePiece as Pickup<T>;
            if (pickup != null)
            {
                m_CurrencyType = pickup.m_CurrencyType;
                m_PackName = pickup.m_PackName;
                m_Value = pickup.m_Value;
            }
        }

        public override bool HandleCollision(IProjectile projectile, Vector2 hit)
        {
            if (IsActive)
            {
                Collect();
            }
            return false;
        }
        #endregion

        #region Protected Methods
        protected virtual void ParseParameters(Dictionary<string, object> parameters)
        {
            if (parameters.ContainsKey(PARAM_CURRENCY_TYPE))
            {
                m_CurrencyType = parameters[PARAM_CURRENCY_TYPE] as Type ?? Type.GetType(parameters[PARAM_CURRENCY_TYPE].ToString());
            }

            if (parameters.ContainsKey(PARAM_PACK_NAME))
            {
                m_PackName = parameters[PARAM_PACK_NAME].ToString();
            }
        }

        protected virtual void SetValue()
        {
            m_Value = m_CurrencyType != null ? PocketPonyCurrencyManager.Instance.GetCurrencyAmount(m_PackName, m_CurrencyType) : 0;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The currency is reported as coming from a game piece (the last pony to shoot gets its XP).
        /// </summary>
        private void Collect()
        {
            GameEvents.Fire(GameEvent.OnCurrencyCollected, m_CurrencyType, (float)m_Value, true);
            for (int i = 0; i < m_CollectionEffects.Count; ++i)
            {
                m_CollectionEffects[i].Collect(null);
            }
            OnRemoved();
        }
        #endregion
    }
}
