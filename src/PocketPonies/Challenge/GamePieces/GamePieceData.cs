/*
 * Base data for a game piece: an Id, optional movement and front-line actions, and an optional
 * theme frequency, written to a Hashtable and read back from one. Serialize records the concrete
 * class name under GamePieceType so loaders can recreate the right subclass. Subclasses override
 * Serialize, Deserialize and CopyData, calling the base first. Actions are saved as nested tables
 * whose "ActionType" key names their class, which DeserializeActionData instantiates by
 * reflection.
 */
using System;
using System.Collections;
using UnityEngine;
using PocketPonies.Utilities.Probability;

namespace PocketPonies.Challenge.GamePieces
{
	[System.Serializable]
	public class GamePieceData : ISerializable
	{
		public const string SAVE_KEY_GAME_PIECE_TYPE             = "GamePieceType";
		private const string SAVE_KEY_ID                         = "Id";
		private const string SAVE_KEY_MOVEMENT_ACTION            = "MovementAction";
		private const string SAVE_KEY_FRONT_LINE_ACTION          = "FrontLineAction";
		private const string SAVE_KEY_THEME_FREQUENCY            = "ThemeFrequency";

		[SerializeField]
		[ReadOnly]
		private string m_Id;

		protected GamePieceActionData m_MovementAction;
		protected GamePieceActionData m_FrontLineAction;
		protected Frequency m_ThemeFrequency;

		// --------------------------------------------------------------------
		// Getters
		// --------------------------------------------------------------------

		public string Id { get { return m_Id; } }
		public GamePieceActionData Movement { get { return m_MovementAction; } }
		public GamePieceActionData FrontLine { get { return m_FrontLineAction; } }
		public bool CanBeThemed
		{
			get
			{
				// True only when a ThemeFrequency entry was deserialized, since Deserialize is the
				// only method of this class that sets the field.
				return m_ThemeFrequency != null;
			}
		}
		public Frequency ThemeFrequency
		{
			get
			{
				return m_ThemeFrequency;
			}
		}
		// --------------------------------------------------------------------
		// Public Methods
		// --------------------------------------------------------------------
		public virtual void CopyData(GamePieceData originalData)
		{
			if (originalData != null)
			{
				// Copies references, so the copy shares the original's action objects; the theme
				// frequency is not copied.
				m_Id = originalData.m_Id;
				m_MovementAction = originalData.m_MovementAction;
				m_FrontLineAction = originalData.m_FrontLineAction;
			}
		}

		public virtual Hashtable Serialize()
		{
			Hashtable hashtable = new Hashtable();
			// GetType().ToString() gives the namespace-qualified class name, which Type.GetType in
			// the loaders turns back into this type.
			hashtable.Add(SAVE_KEY_GAME_PIECE_TYPE, GetType().ToString());
			hashtable.Add(SAVE_KEY_ID, m_Id);

			if (m_MovementAction != null)
			{
				hashtable.Add(SAVE_KEY_MOVEMENT_ACTION, m_MovementAction.Serialize());
			}

			if (m_FrontLineAction != null)
			{
				hashtable.Add(SAVE_KEY_FRONT_LINE_ACTION, m_FrontLineAction.Serialize());
			}

			if (m_ThemeFrequency != null)
			{
				hashtable.Add(SAVE_KEY_THEME_FREQUENCY, m_ThemeFrequency.Serialize());
			}

			return hashtable;
		}

		public virtual void Deserialize(Hashtable hashtable, int serializationVersion)
		{
			if (hashtable != null)
			{
				// Only keys that are present overwrite fields, so a table missing a key leaves
				// that field as it was.
				if (hashtable.ContainsKey(SAVE_KEY_ID))
				{
					m_Id = hashtable[SAVE_KEY_ID].ToString();
				}

				if (hashtable.ContainsKey(SAVE_KEY_MOVEMENT_ACTION))
				{
					m_MovementAction = DeserializeActionData(hashtable[SAVE_KEY_MOVEMENT_ACTION] as Hashtable, serializationVersion);
				}

				if (hashtable.ContainsKey(SAVE_KEY_FRONT_LINE_ACTION))
				{
					m_FrontLineAction = DeserializeActionData(hashtable[SAVE_KEY_FRONT_LINE_ACTION] as Hashtable, serializationVersion);
				}

				if (hashtable.ContainsKey(SAVE_KEY_THEME_FREQUENCY))
				{
					m_ThemeFrequency = new Frequency(hashtable[SAVE_KEY_THEME_FREQUENCY] as Hashtable, serializationVersion);
				}
			}
		}

		protected GamePieceActionData DeserializeActionData(Hashtable hashtable, int serializationVersion)
		{
			GamePieceActionData actionData = null;

			// A null table, or one without ActionType, returns null without logging. A bad type
			// name, or a class that is not a GamePieceActionData, logs an error and returns null.
			if (hashtable != null && hashtable.ContainsKey("ActionType"))
			{
				string type = hashtable["ActionType"].ToString();

				// set instance of correct type
				Type actionType = System.Type.GetType(type);
				if (actionType == null)
				{
					Debug.LogError(type + " is not a valid class type!");
					return null;
				}

				actionData = System.Activator.CreateInstance(actionType) as GamePieceActionData;
				if (actionData == null)
				{
					Debug.LogError(type + " is not a valid GamePieceActionData type!");
					return null;
				}

				// Load
				actionData.Deserialize(hashtable, serializationVersion);
			}

			return actionData;
		}
	}
} // namespace PocketPonies.Challenge.GamePieces
