/*
 * Loads the game piece catalogue from a JSON config and keeps it in a singleton keyed by piece Id,
 * along with the set of Ids whose data is EnemyData. On Initialize it reads either the local file
 * or, when a DataServerClient instance exists, the file that client returns. A later server
 * response replaces both collections through LoadFromJsonString. LoadFromJsonFile does the
 * parsing: each array entry names its class, which is instantiated by reflection and deserialized
 * with the file's version. The static LoadImmediate methods run the same parser on the local file
 * without touching the singleton's state.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TelraTia.JsonUtilities;

using PocketPonies.Challenge.GamePieces;

public class GamePieceManager : Singleton<GamePieceManager>
{
	public const string CONFIG_KEY_GAME_PIECES  = "GAME_PIECES";

	// Filename details
    private const string JSON_FILE_NAME         = "GamePieces";
	public const string JSON_VERSION_KEY        = "VERSION";

	// Deserialization
    public const int SERIALIZATION_VERSION      = 0;

    // Game pieces
    private Dictionary<string, GamePieceData> m_Pieces = new Dictionary<string, GamePieceData>();
	/// <summary>
	/// Derived from m_Pieces and must be rebuilt whenever m_Pieces is replaced, or IsGamePieceEnemy
	/// would answer for old data.
	/// </summary>
	private HashSet<string> m_EnemyIds = new HashSet<string>();

	// --------------------------------------------------------------------
	// Getters
	// --------------------------------------------------------------------

	public IList<string> GamePieceIds
	{
		get
		{
			// Returns a read-only copy of the keys, so a later reload does not change a list a
			// caller already holds.
			return new List<string>(m_Pieces.Keys).AsReadOnly();
		}
	}

	// --------------------------------------------------------------------
	// Public Methods
	// --------------------------------------------------------------------

	public GamePieceData GetGamePieceData(string gamePieceId)
	{
		GamePieceData gamePieceData = null;

		// Unknown Ids give null rather than throwing.
		if (m_Pieces.ContainsKey(gamePieceId))
		{
			gamePieceData = m_Pieces[gamePieceId];
		}

		return gamePieceData;
	}

	public bool IsGamePieceEnemy(string gamePieceId)
	{
		return m_EnemyIds.Contains(gamePieceId);
	}

	/// <summary>
	/// Reads and parses the local file on every call and returns a new dictionary; the singleton's
	/// m_Pieces is not set.
	/// </summary>
	static public Dictionary<string, GamePieceData> LoadImmediate()
	{
		JSONFile jsonFile;
		string jsonPath = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);
		jsonFile = ScriptableObject.CreateInstance<JSONFile>();
		jsonFile.Initialize(jsonPath);
		return LoadFromJsonFile(jsonFile);
	}

	static public IList<string> LoadImmediateIds()
	{
		return new List<string>(LoadImmediate().Keys).AsReadOnly();
	}

	// --------------------------------------------------------------------
	// Protected Methods
	// --------------------------------------------------------------------

	protected override void Initialize()
	{
	    base.Initialize();
	    LoadGamePieces();
	}

	// --------------------------------------------------------------------
	// Private Methods
	// --------------------------------------------------------------------

	void LoadGamePieces()
	{
		JSONFile jsonFile = null;

        // Without a data server the local file is read synchronously. Otherwise the client is
        // handed OnDataServerClientResponse as the callback for its reply, and a null file here
        // leaves both collections empty for now.
        if (DataServerClient.IsInstanceNull)
        {
            string jsonPath = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);
            jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.Initialize(jsonPath);
        }
        else
        {
            jsonFile = DataServerClient.Instance.GetJSONFileForKey(JSON_FILE_NAME, OnDataServerClientResponse);
        }

		if (jsonFile != null)
		{
			m_Pieces = LoadFromJsonFile(jsonFile);

			GamePieceData gamePiece;
			foreach (string gamePieceId in m_Pieces.Keys)
			{
				// The as cast keeps EnemyData and any subclass of it, so those Ids become enemies.
				gamePiece = m_Pieces[gamePieceId] as EnemyData;
				if (gamePiece != null)
				{
					m_EnemyIds.Add(gamePieceId);
				}
			}
		}
	}

	private void OnDataServerClientResponse(DataServerRequest request)
    {
        if (request != null && !request.DidError && !string.IsNullOrEmpty(request.Data))
        {
            // Replaces m_Pieces and rebuilds m_EnemyIds from the new data.
            LoadFromJsonString(request.Data);
        }
    }

	static private Dictionary<string, GamePieceData> LoadFromJsonFile(JSONFile jsonFile)
	{
		Dictionary<string, GamePieceData> pieces = new Dictionary<string, GamePieceData>();

		if (jsonFile != null)
		{
			if (jsonFile.ContainsKey(CONFIG_KEY_GAME_PIECES))
			{
				// A missing VERSION key counts as version 0, and that one value is passed to every
				// piece's Deserialize.
				int version = jsonFile.GetIntValue(JSON_VERSION_KEY, 0);
				ArrayList arrayList = jsonFile.GetObjectValue(CONFIG_KEY_GAME_PIECES) as ArrayList;

				GamePieceData gamePiece = null;
				Hashtable data = null;
				string typeName = null;
				System.Type type = null;

				foreach (object childObject in arrayList)
				{
					gamePiece = null;
					data = childObject as Hashtable;
					if (data != null && data.ContainsKey(GamePieceData.SAVE_KEY_GAME_PIECE_TYPE))
					{
						typeName = data[GamePieceData.SAVE_KEY_GAME_PIECE_TYPE].ToString();
						// Type.GetType resolves the saved type name, which GamePieceData.Serialize
						// writes as the full type name. Entries without a type key, or with a name
						// that does not resolve, are skipped.
						type = System.Type.GetType(typeName);
						if (type != null)
						{
							gamePiece = System.Activator.CreateInstance(type) as GamePieceData;
							gamePiece.Deserialize(data, version);
						}
					}

					if (gamePiece != null)
					{
						// Dictionary.Add throws on a second piece with the same Id.
						pieces.Add(gamePiece.Id, gamePiece);
					}
				}
			}
		}

		return pieces;
	}

	void LoadFromJsonString(string jsonString)
	{
	    if (!string.IsNullOrEmpty(jsonString))
	    {
	        JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
	        string jsonPath = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);
	        jsonFile.Initialize(jsonPath);

	        jsonFile.ParseFromString(jsonString);

	        m_Pieces = LoadFromJsonFile(jsonFile);

	        // Cleared first so Ids dropped by the new data stop counting as enemies.
	        m_EnemyIds.Clear();
	        foreach (string gamePieceId in m_Pieces.Keys)
	        {
	            if (m_Pieces[gamePieceId] is EnemyData)
	            {
	                m_EnemyIds.Add(gamePieceId);
	            }
	        }
	    }
	}
}
