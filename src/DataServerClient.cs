using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// The remote data server client. There is no data server here: a config asked for is the bundled
/// file, and no later reply comes.
/// </summary>
public class DataServerClient : Singleton<DataServerClient>
{
    public delegate void DataServerCallback(DataServerRequest request);

    /// <summary>
    /// Would connect the client to the server for the app and language; with no server, the bundled files
    /// are read as they are.
    /// </summary>
    public void Initialize(string appId, string language)
    {
    }

    /// <summary>
    /// The file for key, read from the bundled configs; the callback would carry a server reply.
    /// </summary>
    public JSONFile GetJSONFileForKey(string key, DataServerCallback callback)
    {
        JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
        jsonFile.Initialize(JSONFile.DefaultPathWithKey(key));
        return jsonFile;
    }

    /// <summary>
    /// How the server's replies reach the callback.
    /// </summary>
    public enum eDataServerCallbackMode
    {
        Single
    }

    /// <summary>
    /// The same, with the callback for the server's replies (none come here).
    /// </summary>
    public void Initialize(string appId, string language, DataServerCallback callback, eDataServerCallbackMode callbackMode)
    {
        Initialize(appId, language);
    }
}
