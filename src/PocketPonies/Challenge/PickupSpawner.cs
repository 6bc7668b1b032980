using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// Puts on the board the pickup an opened treasure chest holds: the next one drawn by the pickup
    /// probabilities, taken from its pool and set up with its currency and pack, where the chest shows it
    /// (or on the chest). It joins the pieces coming onto the board.
    /// </summary>
    public class PickupSpawner : MonoBehaviour
    {
        [SerializeField]
        private TurnContext m_TurnContext = null;

        private void OnEnable()
        {
            GameEvents.Register(GameEvent.SpawnPickupGamePiece, this);
        }

        private void OnDisable()
        {
            GameEvents.Unregister(GameEvent.SpawnPickupGamePiece, this);
        }

        private void SpawnPickupGamePiece(object sender, params object[] args)
        {
            GamePieceBase chest = sender as GamePieceBase;
            PickupProbabilityManager.PickupInfo pickupInfo = PickupProbabilityManager.Instance.GetNextPickup();
            if (chest == null || pickupInfo == null)
            {
                return;
            }

            GamePieceBase pickup = m_TurnContext.GetGamePieceFromPool(pickupInfo.Id);
            if (pickup == null)
            {
                Debug.LogWarning("No pool for the pickup " + pickupInfo.Id);
                return;
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(Pickup.PARAM_CURRENCY_TYPE, pickupInfo.CurrencyType);
            parameters.Add(Pickup.PARAM_PACK_NAME, pickupInfo.PackName);

            Transform anchor = args.Length > 0 ? args[0] as Transform : null;
            pickup.transform.SetParent(m_TurnContext.transform, false);
            pickup.transform.position = anchor != null ? anchor.position : chest.transform.position;
            pickup.Initialize(m_TurnContext.GameBoard.BoardInfo, new GamePieceLevelInfo(pickupInfo.Id, eElementId.NONE, chest.WaveIndex, chest.WavePosition, parameters));
            m_TurnContext.SpawningGamePieces.Add(pickup);
        }
    }
}
