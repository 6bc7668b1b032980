/*
 * Extends the damageable game piece data with an ordered list of actions that is saved under the
 * "Actions" key and rebuilt on load. Each action entry is recreated through the base class's
 * DeserializeActionData. CopyData gives the copy its own list holding the same action objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge;

namespace PocketPonies.Challenge.GamePieces
{
	[System.Serializable]
	public class EnemyData : DamageableData
	{
		private const string SAVE_KEY_ACTIONS   = "Actions";

		// Immutable data
		private List<GamePieceActionData> m_Actions = new List<GamePieceActionData>();

		// --------------------------------------------------------------------
		// Getters
		// --------------------------------------------------------------------

		public List<GamePieceActionData> Actions { get { return m_Actions; } }

		// --------------------------------------------------------------------
		// Public Methods
		// --------------------------------------------------------------------

		public override void CopyData(GamePieceData originalData)
		{
			base.CopyData(originalData);

			EnemyData enemy = originalData as EnemyData;
			if (enemy != null)
			{
				// A new list, so adding to one piece's actions does not change the other's, but
				// the action objects themselves are shared.
				m_Actions = new List<GamePieceActionData>(enemy.m_Actions);
			}
		}

		public override Hashtable Serialize()
		{
			Hashtable hashtable = base.Serialize();

			if (hashtable != null)
			{
				ArrayList actionsArrayList = new ArrayList();

				for (int i = 0; i < m_Actions.Count; ++i)
				{
					actionsArrayList.Add(m_Actions[i].Serialize());
				}

				// An enemy with no actions writes no Actions key, and Deserialize then leaves the
				// list unchanged.
				if (actionsArrayList.Count > 0)
				{
					hashtable.Add(SAVE_KEY_ACTIONS, actionsArrayList);
				}
			}

			return hashtable;
		}

		public override void Deserialize(Hashtable hashtable, int serializationVersion)
		{
			base.Deserialize(hashtable, serializationVersion);

			if (hashtable != null)
			{
				if (hashtable.ContainsKey(SAVE_KEY_ACTIONS))
				{
					ArrayList arrayList = hashtable[SAVE_KEY_ACTIONS] as ArrayList;
					if (arrayList != null)
					{
						// Entries are appended to the current list, so deserializing into a piece
						// that already has actions adds to them.
						ParseActions(arrayList, serializationVersion, ref m_Actions);
					}
				}
			}
		}

		void ParseActions(ArrayList actions, int serializationVersion, ref List<GamePieceActionData> actionDataList)
		{
			if (actionDataList == null)
			{
				actionDataList = new List<GamePieceActionData>();
			}

			if (actions != null)
			{
				foreach (object childObject in actions)
				{
					// An entry that is not a valid action table yields null from
					// DeserializeActionData and is still added, so the list can hold null.
					actionDataList.Add(DeserializeActionData(childObject as Hashtable, serializationVersion));
				}
			}
		}
	}
} // namespace PocketPonies.Challenge.GamePieces
