/*
 * Keeps game progress in one singleton that survives scene loads, routing each key to PlayerPrefs,
 * to a secure save file for keys registered as encrypted, and also to cloud storage for registered
 * cloud keys. The first Awake runs Load, which prepares cloud storage and opens the signed save
 * file after moving any older encrypted file into it. LoadImpl then registers the cloud keys and
 * caches every stored value. Property setters write back through the typed Save overloads. The
 * save file is written on pause and quit, and other threads hand values over through a locked
 * queue drained one entry per frame.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using TelraTia.CloudStorage;
using TelraTia.Extensions;
using PocketPonies.Data;
using PocketPonies.Utilities;
using System.Collections;
using TelraTia.SaveManagerModule.FileStorage;
using TelraTia.SaveManagerModule;
using UnityEngine.Analytics;
using TelraTia.SaveManagerModule.Telemetry;
using TelraTia.SaveManagerModule.FileStorage.Android;
using TelraTia.JsonUtilities;
using TelraTia.Settings.Configurations;

public class SaveManager : MonoBehaviour
{
    #region CONST

    private const string    OBSOLETE_MESSAGE                        = "This functionality is deprecated. Use the appropriate analogue in TelraTia.Settings.Configurations.UserPreferences.";

    /// <summary>
    /// Used both as the name of the scene object that hosts the manager and as the folder that
    /// holds the save files under the app's storage path.
    /// </summary>
    private const string    SAVE_FILE_DIRECTORY_NAME                = "SaveManager";
    /// <summary>
    /// Base name shared by the older encrypted file and the signed file; Path.ChangeExtension adds
    /// one of the two extensions below, giving appSaveFile.bsesf or appSaveFile.ssf.
    /// </summary>
    private const string    ENCRYPTED_SAVE_FILE_NAME                = "appSaveFile";
    private const string    ENCRYPTED_SAVE_FILE_EXTENSION           = ".bsesf";
    private const string    SIGNED_SAVE_FILE_EXTENSION              = ".ssf";
    /// <summary>
    /// Sentinel defaults for the type probes in PushCloudValues and AddEncryptedKey: a read that
    /// returns exactly int.MaxValue or float.MaxValue is taken to mean no value of that type was
    /// found, so a stored value equal to the sentinel is treated as absent.
    /// </summary>
    private const int       DEFAULT_COMPARE_INT_VALUE               = int.MaxValue;
    private const float     DEFAULT_COMPARE_FLOAT_VALUE             = float.MaxValue;

    #endregion

    #region FIELDS

    /// <summary>
    /// Set by the Awake of the first manager or by the Instance getter, and cleared only in the
    /// OnDestroy of that same manager.
    /// </summary>
    private static SaveManager                                      m_Instance = null;

    /// <summary>
    /// Keys whose values are mirrored to cloud storage; a HashSet, so registering a key again on
    /// each Load adds nothing. Save and Load check it on every call.
    /// </summary>
    private HashSet<string>                                         m_CloudKeys = new HashSet<string> ();
    private CloudStorage                                            m_CloudStorage = new CloudStorage ();
    /// <summary>
    /// Keys whose values live in the secure save file, or in EncryptedPlayerPrefs while no file is
    /// loaded, instead of plain PlayerPrefs.
    /// </summary>
    private HashSet<string>                                         m_SecureKeys = new HashSet<string> ();
    /// <summary>
    /// Null when the signed file failed to load; secure-key reads and writes then fall back to
    /// EncryptedPlayerPrefs, which keeps values as strings.
    /// </summary>
    private ISaveFile                                               m_SecureSaveFile;
    /// <summary>
    /// Created on the first AddCloudKey call and kept for the manager's lifetime.
    /// </summary>
    private CloudSyncListener                                       m_CloudSyncListener;
    /// <summary>
    /// Raised by any Save to a cloud key, including the write-back that Load does for cloud keys,
    /// and cleared once PushCloudValues has pushed and synced.
    /// </summary>
    private bool                                                    m_CloudValuesPending;
    /// <summary>
    /// Handoff between SaveThreadSafe callers on any thread and WaitForSaves on the main thread;
    /// every Enqueue and Dequeue happens under a lock on the queue itself.
    /// </summary>
    private Queue<KeyValuePair<string, object>>                     m_SaveQueue = new Queue<KeyValuePair<string, object>>();

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Exposes the live set, so a caller that changes it changes which keys go to the cloud.
    /// </summary>
    public HashSet<string> CloudKeys{ get { return m_CloudKeys; } }

    /// <summary>
    /// Pass-through to UserPreferences; this manager stores nothing itself for these four settings.
    /// </summary>
    public bool IsCellDataEnabled
    {
        get
        {
            return UserPreferences.MobileDataEnabled;
        }

        set
        {
            UserPreferences.MobileDataEnabled = value;
        }
    }

    public bool IsMusicOn
    {
        get
        {
            return UserPreferences.MusicEnabled;
        }

        set
        {
            UserPreferences.MusicEnabled = value;
        }
    }

    public bool IsSFXOn
    {
        get
        {
            return UserPreferences.SoundEffectsEnabled;
        }

        set
        {
            UserPreferences.SoundEffectsEnabled = value;
        }
    }
    
    public bool IsVOSFXOn
    {
        get
        {
            return UserPreferences.VoiceoversEnabled;
        }

        set
        {
            UserPreferences.VoiceoversEnabled = value;
        }
    }

    #endregion

    #region EVENTS

    /// <summary>
    /// Backing delegate for OnLoad, raised at the end of each Load after every cached field has
    /// been refreshed.
    /// </summary>
    private event Action m_OnLoad;

    #endregion

    #region FUNCTIONS

    #region PROPERTIES

    /// <summary>
    /// Lets callers check for a manager without the Instance getter creating one.
    /// </summary>
    public static bool IsInstanceNull
    {
        get
        {
            return m_Instance == null;
        }
    }


    /// <summary>
    /// Lazily finds or builds the manager. AddComponent runs Awake straight away, so on first
    /// creation Awake has already claimed m_Instance and called Load before the getter assigns the
    /// same component again and marks it to survive scene loads.
    /// </summary>
    public static SaveManager Instance
    {
        get
        {
            if ( m_Instance == null )
            {
                // The host is found by name, so any scene object called SaveManager is reused and
                // gets the component if it lacks one.
                GameObject directory = GameObject.Find( SAVE_FILE_DIRECTORY_NAME );
                if ( directory == null )
                {
                    directory = new GameObject( SAVE_FILE_DIRECTORY_NAME );
                }

                m_Instance = directory.GetComponent<SaveManager>( );
                if ( m_Instance == null )
                {
                    m_Instance = directory.AddComponent<SaveManager>( );
                }
                DontDestroyOnLoad(m_Instance.gameObject);
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Removing before adding makes subscription idempotent: a handler added twice is still called
    /// once per Load, and one remove detaches it.
    /// </summary>
    public event Action OnLoad
    {
        add
        {
            m_OnLoad -= value;
            m_OnLoad += value;
        }
        remove
        {
            m_OnLoad -= value;
        }
    }

    #endregion
    #region UNITY METHODS

    /// <summary>
    /// The first manager to wake claims the static slot; any later one logs which object holds the
    /// slot and destroys its own game object, returning before it can load.
    /// </summary>
    void Awake ( )
    {
        if ( m_Instance == null )
        {
            m_Instance = this;
        }
        else
        {
            Debug.LogWarning( "Duplicate SaveManager Instance found! Removing this instance." );
            Debug.LogWarning(
                "Now using SaveManager: " + m_Instance.gameObject.name,
                m_Instance.gameObject );

            Destroy( gameObject );
            return;
        }

        // m_Loaded is static, so this runs Load only for the first manager in the process; Reset
        // calls Load directly when a reload is wanted. A manager created after an earlier one was
        // destroyed therefore skips the load here.
        if ( !m_Loaded )
        {
            Load( );
        }
    }
    
    /// <summary>
    /// Clears the static reference, when it is this manager and not a destroyed duplicate, so the
    /// Instance getter builds a fresh manager on next access.
    /// </summary>
    void OnDestroy ( )
    {
        if ( m_Instance == this )
        {
            m_Instance = null;
        }
        // Only this component's own fields are released, so a destroyed duplicate leaves the live
        // manager's key sets intact.
        m_CloudKeys.Clear();
        m_CloudKeys = null;
        m_SecureKeys.Clear();
        m_SecureKeys = null;
        m_SecureSaveFile = null;
    }

    /// <summary>
    /// Writes the save file when the app goes to the background; resuming, with pauseStatus false,
    /// writes nothing.
    /// </summary>
    void OnApplicationPause ( bool pauseStatus )
    {
        if ( pauseStatus )
        {
            Save ( );
        }
    }

    void OnApplicationQuit ( )
    {
        Save( );
    }

    /// <summary>
    /// Drains at most one queued thread-safe save per frame; a burst of five SaveThreadSafe calls
    /// takes five frames to land.
    /// </summary>
    void Update()
    {
        WaitForSaves();
    }

    #endregion

    /// <summary>
    /// Cloud storage is initialised and synced only on the first load, and m_Loaded is set before
    /// the file is opened. LoadImpl runs only after m_SecureSaveFile is assigned, because its reads
    /// of secure keys go to that file. OnLoad handlers see fully populated fields.
    /// </summary>
    public void Load ( )
    {
        if ( m_CloudStorage != null && !m_Loaded )
        {
            m_CloudStorage.Init ( );
            m_CloudStorage.Sync ( );
        }

        // The only place that sets the set to null is OnDestroy; it is rebuilt here only on the
        // first load.
        if ( m_CloudKeys == null && !m_Loaded )
        {
            m_CloudKeys = new HashSet<string>( );
        }
        m_Loaded = true;

        // Load the save file
        m_SecureSaveFile = LoadFile();
        // Each group registers its keys as cloud keys and then reads them through Load(key,
        // default), so those keys take whatever m_CloudStorage.Load returns, with the local value
        // passed as its default.
        LoadImpl();
        
        if ( m_OnLoad != null )
        {
            m_OnLoad ( );
        }
    }

    /// <summary>
    /// Writes only the secure save file; PlayerPrefs and EncryptedPlayerPrefs values are not
    /// written by this method. Errors, including having no loaded file, are caught and reported by
    /// SaveFile.
    /// </summary>
    public void Save ( )
    {
        SaveFile(m_SecureSaveFile);
    }

    /// <summary>
    /// Asks cloud storage to sync without pushing local values; PushCloudValues pushes first and
    /// then syncs.
    /// </summary>
    public void SyncCloudService ( )
    {
        if ( m_CloudStorage != null )
        {
            m_CloudStorage.Sync ( );
        }
    }

    #region PlayerPrefs API

    /// <summary>
    /// Deletes every PlayerPrefs entry, including ones this class did not write; the secure file's
    /// contents are left alone.
    /// </summary>
    public void ClearPlayerPrefs ( )
    {
        PlayerPrefs.DeleteAll ( );
    }

    [Obsolete("Do NOT clear the ESF! Purchase data is stored here. Please call SaveManager.Instance.Remove(encryptedKey) for the values you wish to remove.")]
    public void ClearEncryptedSaveFile()
    {
    }

    /// <summary>
    /// Wipes PlayerPrefs and reloads. Because m_Loaded is already true, cloud storage is not
    /// initialised again, and values held in the secure file or returned by cloud storage come back
    /// after the wipe. The reload reopens the save file and replaces m_SecureSaveFile.
    /// </summary>
    public void Reset ( )
    {
        ClearPlayerPrefs ( );
        Load ( );
    }

    /// <summary>
    /// Registers a key for cloud mirroring; with useEncryption it is also moved into secure storage
    /// by AddEncryptedKey. Repeat calls for one key are harmless: both sets ignore duplicates and
    /// the listener is created once.
    /// </summary>
    public void AddCloudKey ( string key, bool useEncryption )
    {
        m_CloudKeys.Add ( key );
        if ( useEncryption )
        {
            AddEncryptedKey ( key );
        }
        RegisterCloudSync ( );
    }

    /// <summary>
    /// Pushes the local value of every cloud key, then syncs. The type is not stored per key, so it
    /// probes int, then float, then string, using the sentinels. For example, a key holding 7
    /// yields 7, not int.MaxValue, and is pushed as an int. A key whose int probe returns the
    /// sentinel moves on to the float probe. Keys with no local value or an empty string are
    /// skipped.
    /// </summary>
    public void PushCloudValues ( )
    {
        if ( m_CloudValuesPending )
        {
            foreach ( string key in m_CloudKeys )
            {
                // Only keys present locally are probed; a secure key counts as present as soon as
                // it is registered, even before a value is written.
                if ( PlayerPrefs.HasKey ( key ) || m_SecureKeys.Contains ( key ) )
                {
                    int val = LoadLocal ( key, DEFAULT_COMPARE_INT_VALUE );
                    if ( val != DEFAULT_COMPARE_INT_VALUE )
                    {
                        m_CloudStorage.Save ( key, val );
                        continue;
                    }

                    float fVal = LoadLocal ( key, DEFAULT_COMPARE_FLOAT_VALUE );
                    // Mathf.Approximately is used for the float sentinel; a float.MaxValue result
                    // means no float was found.
                    if ( !Mathf.Approximately( fVal, DEFAULT_COMPARE_FLOAT_VALUE ) )
                    {
                        m_CloudStorage.Save ( key, fVal );
                        continue;
                    }

                    string sVal = LoadLocal ( key, string.Empty );
                    if ( !string.IsNullOrEmpty( sVal ) )
                    {
                        m_CloudStorage.Save ( key, sVal );
                        continue;
                    }
                }
            }
            // Runs even if nothing was pushed; the pending flag is cleared only after the sync
            // call returns.
            m_CloudStorage.Sync ( );
            m_CloudValuesPending = false;
        }
    }

    /// <summary>
    /// Marks a key as secure. When a plain PlayerPrefs value already exists and the save file is
    /// loaded, that value moves into the file and the PlayerPrefs copy is deleted. Without a loaded
    /// file, the key still becomes secure while its value stays in PlayerPrefs, and reads of the
    /// key then go to EncryptedPlayerPrefs.
    /// </summary>
    public void AddEncryptedKey ( string key )
    {
        m_SecureKeys.Add ( key );

        if ( PlayerPrefs.HasKey ( key ) && m_SecureSaveFile != null )
        {
            // The stored type is not recorded, so it is found by probing. An int other than
            // int.MaxValue is kept as int; otherwise a float other than float.MaxValue; otherwise
            // the string, empty if none. The boxed result keeps that type when written to the
            // file.
            object val = PlayerPrefs.GetInt(key, DEFAULT_COMPARE_INT_VALUE);
            if ( (int)val == DEFAULT_COMPARE_INT_VALUE )
            {
                val = PlayerPrefs.GetFloat(key, DEFAULT_COMPARE_FLOAT_VALUE);
                if ( (float)val == DEFAULT_COMPARE_FLOAT_VALUE )
                {
                    val = PlayerPrefs.GetString(key, string.Empty);
                }
            }
            m_SecureSaveFile.Save( key, val );

            PlayerPrefs.DeleteKey( key );
        }
    }

    /// <summary>
    /// Check to see if the Save File contains the defined key.
    /// Will skip entirely if save file is null.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <returns>True for Success, False for Not Found or object is null</returns>
    public bool ContainsEncryptedKey(string key)
    {
        bool toReturn = false;

        if ( m_SecureSaveFile != null )
        {
            toReturn = m_SecureSaveFile.ContainsKey(key);
        }
        return toReturn;
    }

    /// <summary>
    /// Bools are stored as the ints 1 and 0, so they share the int routing, cloud mirroring and
    /// secure handling; Load(key, bool) reads them back with &gt; 0.
    /// </summary>
    public void Save ( string key, bool val )
    {
        Save ( key, val ? 1 : 0 );
    }

    /// <summary>
    /// Every typed Save routes the same way. A cloud key is also written to cloud storage and
    /// flagged pending. The value then goes to exactly one local store: the secure file or
    /// EncryptedPlayerPrefs for secure keys, PlayerPrefs otherwise.
    /// </summary>
    public void Save ( string key, int val )
    {
        if ( m_CloudKeys != null && m_CloudKeys.Contains ( key ) && m_CloudStorage != null )
        {
            m_CloudStorage.Save ( key, val );
            m_CloudValuesPending = true;
        }
        if ( m_SecureKeys.Contains ( key ) )
        {
            if ( m_SecureSaveFile != null )
            {
                m_SecureSaveFile.Save ( key, val );
            }
            else
            {
                // Without a file, secure values are kept as strings and parsed back by LoadLocal;
                // an int 42 is stored as "42".
                EncryptedPlayerPrefs.SetValue ( key, val.ToString ( ) );
            }
        }
        else
        {
            PlayerPrefs.SetInt ( key, val );
        }
    }

    /// <summary>
    /// Same routing as the int overload, with PlayerPrefs.SetFloat for plain keys.
    /// </summary>
    public void Save ( string key, float val )
    {
        if ( m_CloudKeys != null && m_CloudKeys.Contains ( key ) && m_CloudStorage != null )
        {
            m_CloudStorage.Save ( key, val );
            m_CloudValuesPending = true;
        }
        if ( m_SecureKeys.Contains ( key ) )
        {
            if ( m_SecureSaveFile != null )
            {
                m_SecureSaveFile.Save ( key, val );
            }
            else
            {
                // Stored via ToString and read back with float.TryParse in LoadLocal; a string
                // that does not parse reads back as the caller's default.
                EncryptedPlayerPrefs.SetValue ( key, val.ToString ( ) );
            }
        }
        else
        {
            PlayerPrefs.SetFloat ( key, val );
        }
    }

    /// <summary>
    /// Same routing as the int overload; the EncryptedPlayerPrefs fallback needs no conversion.
    /// </summary>
    public void Save ( string key, string val )
    {
        if ( m_CloudKeys != null && m_CloudKeys.Contains ( key ) && m_CloudStorage != null )
        {
            m_CloudStorage.Save ( key, val );
            m_CloudValuesPending = true;
        }
        if ( m_SecureKeys.Contains ( key ) )
        {
            if ( m_SecureSaveFile != null )
            {
                m_SecureSaveFile.Save ( key, val );
            }
            else
            {
                EncryptedPlayerPrefs.SetValue ( key, val );
            }
        }
        else
        {
            PlayerPrefs.SetString ( key, val );
        }
    }

    /// <summary>
    /// Only enqueues, under the queue's lock. The write happens later on the main thread in
    /// WaitForSaves. Values that are not int, float, bool or string are dequeued and dropped.
    /// </summary>
    public void SaveThreadSafe(string key, object val)
    {
        lock (m_SaveQueue)
        {
            m_SaveQueue.Enqueue (new KeyValuePair<string, object>(key, val));
        }
    }
    
    /// <summary>
    /// A stored 1 gives 1 &gt; 0, true. A missing key with default true passes 1 through and also
    /// gives true; with default false it gives 0, false.
    /// </summary>
    public bool Load ( string key, bool defaultValue )
    {
        return Load ( key, defaultValue ? 1 : 0 ) > 0;
    }

    /// <summary>
    /// Reads locally first. For cloud keys it then asks cloud storage, with the local value as the
    /// fallback, and writes the result back through Save. That write-back updates the local store,
    /// saves to cloud again and sets m_CloudValuesPending, so loading a cloud key marks cloud
    /// values as pending.
    /// </summary>
    public int Load ( string key, int defaultValue )
    {
        int value = LoadLocal ( key, defaultValue );

        // This is a cloud key, so lets load from the cloud.
        if ( m_CloudKeys != null && m_CloudKeys.Contains ( key ) && m_CloudStorage != null )
        {
            value = m_CloudStorage.Load ( key, value );
            Save ( key, value );
        }

        return value;
    }

    /// <summary>
    /// Reads only the local stores, never the cloud, and never writes. For a secure key without a
    /// loaded file, a missing or non-numeric EncryptedPlayerPrefs string falls back to the default;
    /// "abc" returns defaultValue.
    /// </summary>
    public int LoadLocal ( string key, int defaultValue )
    {
        int val = defaultValue;
        if ( m_SecureKeys.Contains ( key ) )
        {
            if ( m_SecureSaveFile != null )
            {
                val = m_SecureSaveFile.Load ( key, defaultValue );
            }
            else if ( !int.TryParse ( EncryptedPlayerPrefs.GetValue ( key ), out val ) )
            {
                val = defaultValue;
            }
        }
        else
        {
            val = PlayerPrefs.GetInt ( key, defaultValue );
        }
        return val;
    }

    /// <summary>
    /// Clears the cloud account without touching local stores or the registered key sets.
    /// </summary>
    public void DebugClearCloudStorage()
    {
        m_CloudStorage.ClearCloudAccount();
    }

    /// <summary>
    /// True if the key is registered as cloud or secure, even before any value has been written, or
    /// if PlayerPrefs holds it. A value kept only in the secure file under an unregistered key is
    /// not found.
    /// </summary>
    public bool ContainsKey(string KeyCode)
    {
        bool contains = m_CloudKeys.Contains(KeyCode);
        contains |= m_SecureKeys.Contains(KeyCode);
        contains |= PlayerPrefs.HasKey(KeyCode);
        return contains;
    }

    /// <summary>
    /// Float counterpart of Load(key, int), with the same cloud read and write-back.
    /// </summary>
    public float Load ( string key, float defaultValue )
    {
        float value = LoadLocal ( key, defaultValue );

        // This is a cloud key, so lets load from the cloud.
        if ( m_CloudKeys != null && m_CloudKeys.Contains ( key ) && m_CloudStorage != null )
        {
            value = m_CloudStorage.Load ( key, value );
            Save ( key, value );
        }

        return value;
    }

    /// <summary>
    /// Float counterpart of LoadLocal(key, int); the EncryptedPlayerPrefs string is parsed with
    /// float.TryParse.
    /// </summary>
    public float LoadLocal ( string key, float defaultValue )
    {
        float val = defaultValue;
        if ( m_SecureKeys.Contains ( key ) )
        {
            if ( m_SecureSaveFile != null )
            {
                val = m_SecureSaveFile.Load ( key, defaultValue );
            }
            else if ( !float.TryParse ( EncryptedPlayerPrefs.GetValue ( key ), out val ) )
            {
                val = defaultValue;
            }
        }
        else
        {
            val = PlayerPrefs.GetFloat ( key, defaultValue );
        }
        return val;
    }

    /// <summary>
    /// String counterpart of Load(key, int); the saved lists and the JSON upsell record are read
    /// through it.
    /// </summary>
    public string Load ( string key, string defaultValue )
    {
        string value = LoadLocal ( key, defaultValue );

        // This is a cloud key, so lets load from the cloud.
        if ( m_CloudKeys != null && m_CloudKeys.Contains ( key ) && m_CloudStorage != null )
        {
            value = m_CloudStorage.Load ( key, value );
            Save ( key, value );
        }

        return value;
    }

    /// <summary>
    /// For a secure key without a file, a null EncryptedPlayerPrefs result maps to the default,
    /// while an empty string is returned as it is.
    /// </summary>
    public string LoadLocal ( string key, string defaultValue )
    {
        string val = defaultValue;
        if ( m_SecureKeys.Contains ( key ) )
        {
            if ( m_SecureSaveFile != null )
            {
                val = m_SecureSaveFile.Load ( key, defaultValue );
            }
            else
            {
                val = EncryptedPlayerPrefs.GetValue ( key );
                if ( val == null )
                {
                    val = defaultValue;
                }
            }
        }
        else
        {
            val = PlayerPrefs.GetString ( key, defaultValue );
        }
        return val;
    }

    /// <summary>
    /// Unregisters the key from both sets and deletes its local value from whichever store holds
    /// it. A secure key is deleted from the file or from EncryptedPlayerPrefs, not from
    /// PlayerPrefs, and the cloud storage copy is left as it is.
    /// </summary>
    public void Remove ( string key )
    {
        if ( m_CloudKeys.Contains ( key ) )
        {
            m_CloudKeys.Remove( key );
        }

        if ( m_SecureKeys.Contains ( key ) )
        {
            m_SecureKeys.Remove ( key );
            if ( m_SecureSaveFile != null )
            {
                m_SecureSaveFile.Remove ( key );
            }
            else
            {
                EncryptedPlayerPrefs.RemoveKey ( key );
            }
        }
        else
        {
            PlayerPrefs.DeleteKey ( key );
        }
    }

    #endregion

    #region ThreadSafeStuffs
    /// <summary>
    /// Main-thread half of SaveThreadSafe: dequeues one entry under the lock and dispatches on its
    /// exact runtime type to the matching Save overload. Only this method dequeues, so a count read
    /// as non-zero cannot drop to zero before the locked Dequeue.
    /// </summary>
    void WaitForSaves()
    {
        if (m_SaveQueue.Count > 0)
        {
            KeyValuePair<string, object> sToWrite;
            lock (m_SaveQueue)
            {
                sToWrite = m_SaveQueue.Dequeue();
            }
            // Skips an entry equal to the default pair, which has a null key and a null value.
            if (!sToWrite.Equals(new KeyValuePair<string,object>()))
            {
                Type val = sToWrite.Value.GetType();

                if (val == typeof(int))
                {
                    Save(sToWrite.Key, (int)sToWrite.Value);
                }
                else if (val == typeof(float))
                {
                    Save(sToWrite.Key, (float)sToWrite.Value);
                }
                else if (val == typeof(bool))
                {
                    Save(sToWrite.Key, (bool)sToWrite.Value);
                }
                else if (val == typeof(string))
                {
                    Save(sToWrite.Key, (string)sToWrite.Value);
                }
            }
        }
    }

    #endregion
    
    #region Cloud_Stuff

    /// <summary>
    /// Adds the listener component to this game object once; later calls find it already set.
    /// </summary>
    private void RegisterCloudSync ( )
    {
        if ( m_CloudSyncListener == null )
        {
            m_CloudSyncListener = gameObject.AddComponent<CloudSyncListener> ( );
        }

    }
    #endregion

    /// <summary>
    /// Moves the older encrypted file into the signed file. It copies all data, saves the signed
    /// file, reloads it from disk and confirms each old key is present after the reload. Only when
    /// every step succeeds is the old file deleted and a success event sent. A null destination,
    /// null data, an exception or a missing key keeps the old file and sends a failure event. With
    /// no old file, nothing happens.
    /// </summary>
    private static void AttemptFileFormatUpgrade(EncryptedSaveFile source, SignedSaveFile destination)
    {
        if (source != null)
        {
            bool isUpdateSuccess = false;
            if (destination != null)
            {
                // Copy the data from the existingData
                Hashtable existingData = source.CopyData();
                if (existingData != null)
                {
                    try
                    {
                        // Copy the data from the existing file to the signed file
                        destination.SetSignedData(existingData);
                        destination.Save();
                        destination.Load();

                        isUpdateSuccess = true;
                        // An empty table has no keys to check, so it counts as a successful move
                        // and the old file is deleted.
                        foreach (object key in existingData.Keys)
                        {
                            string keyStr = key as string;
                            isUpdateSuccess &= destination.ContainsKey(keyStr);
                        }
                    }
                    catch (Exception x)
                    {
                        isUpdateSuccess = false;
                        SaveManagerTelemetry.SendException(SIGNED_SAVE_FILE_DEBUG_TAG, SaveManagerTelemetry.eEventType.MODULE_UPDATE_FAILURE, x);
                    }
                }
            }

            if (isUpdateSuccess)
            {
                // Delete the existingData at this point
                SaveManagerTelemetry.SendEvent(SIGNED_SAVE_FILE_DEBUG_TAG, SaveManagerTelemetry.eEventType.MODULE_UPDATE_SUCCESS);
                source.Delete();
            }
            else
            {
                SaveManagerTelemetry.SendEvent(SIGNED_SAVE_FILE_DEBUG_TAG, SaveManagerTelemetry.eEventType.MODULE_UPDATE_FAILURE);
            }
        }
    }

    /// <summary>
    /// Looks for appSaveFile.bsesf in a SaveManager folder under the internal files path, then
    /// under the external one, skipping paths that are null or empty; the first hit wins. Returns
    /// null when neither holds the file.
    /// </summary>
    private static EncryptedSaveFile LoadEncryptedSaveFile()
    {
        EncryptedSaveFile encryptedSaveFile = null;
        string encryptedSaveFileName = Path.ChangeExtension(ENCRYPTED_SAVE_FILE_NAME, ENCRYPTED_SAVE_FILE_EXTENSION);

        // Determine the full filepath where the ESF was found
        IList<string> parentDirectories = new[]
        {
            AndroidFileStorage.InternalFilesPath,
            AndroidFileStorage.ExternalFilesPath
        };

        string existingEncryptedSaveFileFullPath = null;
        for (int i = 0; i < parentDirectories.Count; ++i)
        {
            string parentDirectory = parentDirectories[i];
            if (string.IsNullOrEmpty(parentDirectory))
            {
                continue;
            }

            string encryptedSaveFilePath = PathHelper.Combine(parentDirectory, SAVE_FILE_DIRECTORY_NAME, encryptedSaveFileName);
            if (AndroidFileStorage.FileExists(encryptedSaveFilePath))
            {
                existingEncryptedSaveFileFullPath = encryptedSaveFilePath;
                break;
            }
        }

        // Check if the Encrypted file already exists (in internal, external, or embedded). 
        if (!string.IsNullOrEmpty(existingEncryptedSaveFileFullPath))
        {
            if (File.Exists(existingEncryptedSaveFileFullPath) || AndroidFileStorage.FileExists(existingEncryptedSaveFileFullPath))
            {
                // Located an Encrypted File. Let it know the path to our save file, not the existing or assets location.
                encryptedSaveFile = new EncryptedSaveFile(SAVE_FILE_DIRECTORY_NAME, ENCRYPTED_SAVE_FILE_NAME);
            }
        }

        // If no encrypted file exists, let the caller deal with the implications
        return encryptedSaveFile;
    }

    /// <summary>
    /// Builds the signed file at the internal files path, under SaveManager, as appSaveFile.ssf,
    /// passes SystemInfo.deviceUniqueIdentifier to its constructor, and loads it. A signature
    /// failure or any other exception is sent to telemetry and yields null. Later secure reads and
    /// writes then go to EncryptedPlayerPrefs.
    /// </summary>
    private static SignedSaveFile LoadSignedSaveFile()
    {
        SignedSaveFile signedSaveFile = null;
        string signedSaveFileName = Path.ChangeExtension(ENCRYPTED_SAVE_FILE_NAME, SIGNED_SAVE_FILE_EXTENSION);
        string signedSaveFileFullPath = PathHelper.Combine(new[] { AndroidFileStorage.InternalFilesPath, SAVE_FILE_DIRECTORY_NAME, signedSaveFileName });
        if (!string.IsNullOrEmpty(signedSaveFileFullPath))
        {
            signedSaveFile = new SignedSaveFile(signedSaveFileFullPath, SystemInfo.deviceUniqueIdentifier);
        }

        try
        {
            signedSaveFile.Load();
        }
        catch (InvalidSignatureException x)
        {
            SaveManagerTelemetry.SendException(SIGNED_SAVE_FILE_DEBUG_TAG, x);
            signedSaveFile = null;
        }
        catch (Exception x)
        {
            SaveManagerTelemetry.SendException(SIGNED_SAVE_FILE_DEBUG_TAG, SaveManagerTelemetry.eEventType.SAVE_FILE_READ_EXCEPTION, x);
            signedSaveFile = null;
        }

        return signedSaveFile;
    }

    /// <summary>
    /// The signed file is opened first so the move has a destination. The move is attempted on
    /// every load but acts only while an older file exists, and the signed file is returned even if
    /// the move failed.
    /// </summary>
    private static ISaveFile LoadFile()
    {
        SignedSaveFile signedSaveFile = LoadSignedSaveFile();
        AttemptFileFormatUpgrade(LoadEncryptedSaveFile(), signedSaveFile);

        return signedSaveFile;
    }

    /// <summary>
    /// Never throws to the caller: any exception, including the one raised when no file was loaded,
    /// is sent to telemetry as a write exception.
    /// </summary>
    private static void SaveFile(ISaveFile file)
    {
        try
        {
            file.Save();
        }
        catch (Exception x)
        {
            SaveManagerTelemetry.SendException(SIGNED_SAVE_FILE_DEBUG_TAG, SaveManagerTelemetry.eEventType.SAVE_FILE_WRITE_EXCEPTION, x);
        }
    }

    #endregion
    #region APP_STUFF


    /// <summary>
    /// Static, so it survives the manager being destroyed; set at the start of Load and read by
    /// Awake.
    /// </summary>
    public static bool              m_Loaded = false;
    public static bool              m_UseUniqueIdentifierInEncryption = true;
    /// <summary>
    /// The signed save file type's name, used as the tag on every telemetry event and exception
    /// sent here.
    /// </summary>
    private static string           SIGNED_SAVE_FILE_DEBUG_TAG = typeof(SignedSaveFile).Name;

    #region DoorStateSaving

    private const string                          IS_INITIAL_LAUNCH_SAVE_KEY                     = "IS_INITIAL_LAUNCH_SAVE_KEY";
    private const string                          TWILIGHT_REVEAL_SAVE_KEY                       = "TWILIGHT_REVEAL_SAVE_KEY";
    private const string                          SAVE_KEY_HAS_SEEN_MASTER_PAYOFF                = "HAS_SEEN_MASTER_PAYOFF";
    private const string                          PURCHASED_PONY_KEY                              = "PURCHASED_PONY";
    private const string                          HAS_COLLECTED_FIRST_REWARD                     = "HAS_COLLECTED_FIRST_REWARD";

    /// <summary>
    /// Maps each door ID used by callers to the save key that stores its reveal state. Only these
    /// doors are saved; SaveDoorReveal logs a warning for any other ID.
    /// </summary>
    readonly private Dictionary<string, string>   NEW_OVERWORLD_DOOR_REVEAL_KEYS                      = new Dictionary<string, string>()
    {
        {"HALLWAY_1_TO_CLASSROOM_1",            "DOOR_REVEAL_SAVE_KEY_1"},
        {"HALLWAY_1_TO_RAINBOW_DASH_CLASSROOM", "DOOR_REVEAL_SAVE_KEY_2"},
        {"COURTYARD_TO_STARLIGHTGLIMMER_CLASSROOM", "DOOR_REVEAL_SAVE_KEY_3"}
    };

    /// <summary>
    /// Door ID to reveal state, filled by LoadDoorRevealStates for every mapped door.
    /// </summary>
    Dictionary<string, bool>                       m_HasCompletedDoorReveal                       = new Dictionary<string, bool>();
    /// <summary>
    /// Cached values mirrored from storage by the Load methods; the initial values here only hold
    /// until LoadImpl runs.
    /// </summary>
    bool                                           m_IsInitialLaunch                              = true;
    bool                                           m_HasSeenTwilightReveal                        = false;
    bool                                           m_HasSeenMasterPayoff                          = false;
    string                                         m_PurchasedPony                                = String.Empty;
    bool                                           m_CollectedFirstDailyReward                    = false;

    #endregion

    #region FTUX_HELPERS

    private const string                          HALLWAY1_FTUX_KEY                              = "HALLWAY_FTUX_KEY";
    private const string                          TWILIGHT_POST_CHALLENGE_FTUX_KEY               = "FTUX_Hallway_Part3";
    private const string                          TWILIGHT_SPARKLE_CHALLENGE_DIALOG_FTUX_KEY     = "HALLWAY_SECOND_VISIT_FTUX_KEY";
    private const string                          CHALLENGE_PREP_BOOST_FTUX_KEY                  = "CHALLENGE_PREP_BOOST_FTUX_KEY";
    private const string                          CHALLENGE_PREP_SPECIAL_INFO_FTUX_KEY           = "CHALLENGE_PREP_SPECIAL_INFO_FTUX_KEY";
    private const string                          HAS_COLLECTED_FTUX_HIDDEN_ITEM_KEY             = "HAS_COLLECTED_FTUX_HIDDEN_ITEM_KEY";
    private const string                          FIRST_TIME_POCKET_PONY_LEVEL_UP                = "FIRST_TIME_POCKET_PONY_LEVEL_UP";
    private const string                          HAS_SEEN_DIORAMA_PONY_REVEAL_FTUX               = "HAS_SEEN_DIORAMA_PONY_REVEAL_FTUX";
    private const string                          HAS_SEEN_MASTER_PANEL_FTUX                     = "HAS_SEEN_MASTER_PANEL_FTUX";
    private const string                          HAS_SEEN_RANK_UP_PAYOFF                        = "HAS_SEEN_RANK_UP_PAYOFF";
    private const string                          HAS_SEEN_LAST_NPC_DIALOG_FTUX                  = "HAS_SEEN_LAST_NPC_DIALOG_FTUX";
    private const string                          FIRST_TIME_MASTER_MISSION_UNLOCKED             = "FIRST_TIME_MASTER_MISSION_UNLOCKED";
    private const string                          HAS_SEEN_OVERWORLD_GRINDING_FTUX_KEY           = "OVERWORLD_GRINDING_FTUX";
    private const string                          HAS_SEEN_POST_GRIND_FTUX_KEY                   = "OVERWORLD_POST_GRINDING_FTUX";
    private const string                          PONY_SHORTCUT_FTUX_KEY                         = "PONY_SHORTCUT_FTUX";
    private const string                          LEVEL_UP_STAT_INCREASE_PLAYED_VO_KEY           = "LEVEL_UP_STAT_INCREASE_PLAYED_VO";
    private const string                          HAS_SEEN_QUESTS_MAP_FTUX                       = "HAS_SEEN_QUESTS_MAP_FTUX";
    private const string                          HAS_SEEN_QUESTS_COLLECT_FTUX                   = "HAS_SEEN_QUESTS_COLLECT_FTUX";
    private const string                          HAS_SEEN_FIRST_DUPLICATE_PONY                  = "OnDuplicatePonyReceived";
    private const string                          DUPLICATE_PONY_EXPLAINED                       = "DuplicatePonyExplained";
    private const string                          HAS_SEEN_DISCORD_FTUX_POPUP                    = "HAS_SEEN_DISCORD_FTUX_POPUP";
    private const string                          HAS_SEEN_DISCORD_BITS_BUTTON                   = "HAS_SEEN_DISCORD_BITS_BUTTON";
    private const string                          HAS_SEEN_DISCORD_CHALLENGE_ICON_FTUX           = "HAS_SEEN_DISCORD_CHALLENGE_ICON_FTUX";
    private const string                          HAS_SEEN_DISCORD_NAV_ICON_FTUX                 = "HAS_SEEN_DISCORD_NAV_ICON_FTUX";
    private const string                          HAS_SEEN_DISCORD_ENEMY_TALLY_FTUX              = "HAS_SEEN_DISCORD_ENEMY_TALLY_FTUX";
    private const string                          HAS_SEEN_DISCORD_TIMER_FTUX                    = "HAS_SEEN_DISCORD_TIMER_FTUX";
    private const string                          HAS_SEEN_WHEEL_SPINNER                         = "HAS_SEEN_WHEEL_SPINNER";
    private const string                          HAS_SEEN_DISCORD_REPLAY_FTUX                   = "HAS_SEEN_DISCORD_REPLAY_FTUX";
    private const string                          FIRST_TIME_DIORAMA_COMPLETE                    = "FIRST_TIME_DIORAMA_COMPLETE";
    private const string                          HAS_SEEN_DIORAMA_CHEST_FTUX                    = "HAS_SEEN_DIORAMA_CHEST_FTUX";
    private const string                          HAS_COMPLETED_FAINT_FTUX                       = "HAS_COMPLETED_FAINT_FTUX";
    private const string                          HAS_SEEN_DAILY_BONUS_FTUX                      = "HAS_SEEN_DAILY_BONUS_FTUX";


    /// <summary>
    /// Stat IDs whose VO FTUX has played, kept free of duplicates by CompletedNewStatVOFTUX and
    /// saved as a single string.
    /// </summary>
    private List<string>                           m_StatFTUXVOList                               = new List<string>();
    /// <summary>
    /// Flags that start true mean the step has not happened yet and turn false once it is done; the
    /// HasSeen flags below start false instead.
    /// </summary>
    bool                                            m_Hallway1FTUX                                 = true;
    bool                                            m_TwilightSparkleChallengeDialogFTUX           = true;
    bool                                            m_TwilightSparklePostChallengeFTUX             = true;
    bool                                            m_ChallengePrepBoostFTUX                       = true;
    bool                                            m_ChallengePrepSpecialInfoFTUX                 = true;
    bool                                            m_HasCollectedFTUXHiddenItem                   = false;
    bool                                            m_FirstTimePocketPonyLevelUp                   = true;
    bool                                            m_HasSeenDioramaPonyRevealFTUX                 = false;
    bool                                            m_HasSeenMasterPanelFTUX                       = false;
    bool                                            m_HasSeenRankUpPayoff                          = false;
    bool                                            m_HasSeenLastNpcDialogFTUX                     = false;
    bool                                            m_FirstTimeMasterMissionUnlocked               = true;
    /// <summary>
    /// Holds an eGrindingFTUXSteps value as an int, from 0 to 6 (COMPLETE).
    /// </summary>
    int                                             m_GrindingFTUXCount                            = 0;
    /// <summary>
    /// Session-only flag with no save key, so it is false after every launch.
    /// </summary>
    bool                                            m_IsInPostGrindFTUX                            = false;
    bool                                            m_HasSeenPostGrindFTUX                         = false;
    bool                                            m_HasSeenPonyShortcutFTUX                      = false;
    bool                                            m_HasSeenQuestsMapFtux                         = false;
    bool                                            m_HasSeenQuestsCollectFtux                     = false;
    bool                                            m_HasSeenFirstDuplicatePony                    = false;
    bool                                            m_DuplicatePonyExplained                       = false;
    bool                                            m_HasSeenDiscordFtuxPopup                      = false;
    bool                                            m_HasSeenDiscordBitsButton                     = false;
    bool                                            m_HasSeenDiscordChallengeIcon                  = false;
    bool                                            m_HasSeenDiscordNavIcon                        = false;
    bool                                            m_HasSeenDiscordEnemyTally                     = false;
    bool                                            m_HasSeenDiscordTimerFTUX                      = false;
    bool                                            m_HasSeenWheelSpinner                          = false;
    bool                                            m_HasSeenDiscordReplayFTUX                     = false;
    bool                                            m_FirstTimeDioramaComplete                     = true;
    bool                                            m_HasSeenDioramaChestFTUX                      = false;
    bool                                            m_HasCompletedFaintFtux                        = false;
    bool                                            m_HasSeenDailyBonusFTUX                        = false;


    #endregion

    #region UPSELL_HELPERS
    private const string      SAVE_KEY_PONY_UPSELL                              = "SAVE_KEY_PONY_UPSELL";
    private const string      SAVE_KEY_PONY_UPSELL_CURRENT_PONY                 = "SAVE_KEY_PONY_UPSELL_CURRENT_PONY";
    private const string      SAVE_KEY_PONY_UPSELL_LAST_PONY                    = "SAVE_KEY_PONY_UPSELL_LAST_PONY";
    private const string      SAVE_KEY_PONY_UPSELL_GRIND_COUNT                  = "SAVE_KEY_PONY_UPSELL_GRIND_COUNT";
    private const string      SAVE_KEY_PONY_UPSELL_END_TIME                     = "SAVE_KEY_PONY_UPSELL_END_TIME";
    private const string      SAVE_KEY_PONY_UPSELL_CURRENT_DISCOUNT             = "SAVE_KEY_PONY_UPSELL_CURRENT_DISCOUNT";
    private const string      SAVE_KEY_NON_GRIND_PLAY_LOOPS_COMPLETED           = "SAVE_KEY_NON_GRIND_PLAY_LOOPS_COMPLETED";
    private const string      TRIGGER_ONE_TIME_UPSELL_ON_RELAUNCH               = "TRIGGER_ONE_TIME_UPSELL_ON_RELAUNCH";
    private const string      SAVE_KEY_GRIND_PLAY_LOOPS_COMPLETED               = "SAVE_KEY_GRIND_PLAY_LOOPS_COMPLETED";
    private const string      HAS_VIEWED_ONE_TIME_OFFER_POPUP                   = "HAS_VIEWED_ONE_TIME_OFFER_POPUP";
    private const string      SAVE_KEY_CAN_PONY_UPSELL                          = "SAVE_KEY_CAN_PONY_UPSELL";
    private const string      CONFIG_KEY_PONY_UPSELL_ENABLED                    = "Upsell_PonyUpsellEnabled";
    private const string      START_GRIND_COUNT                                 = "START_GRIND_COUNT";
    private const string      TIMED_UPSELL_ACTIVE                               = "TIMED_UPSELL_ACTIVE";
    private const string      SAVE_KEY_HAS_SEEN_INITIAL_SLOT_UPSELL             = "SAVE_KEY_HAS_SEEN_INITIAL_SLOT_UPSELL";
    private const string      ONE_TIME_OFFER_COOLDOWN_CONFIG                    = "OneTimeOfferCooldown";
    private const string      ONE_TIME_LAST_VIEW_DATE                           = "ONE_TIME_LAST_VIEW_DATE";

    bool      m_HasSeenInitialSlotUpsell =                             false;
    int       m_NonGrindGameLoopsCompleted =                           0;
    bool      m_TriggerOneTimeOnRelaunch =                             false;
    int       m_GrindGameLoopsCompleted =                              0;
    /// <summary>
    /// Both are reloaded on every read of HasSeenOneTimeOfferPopupRecently, so the values here are
    /// only the last computed ones.
    /// </summary>
    DateTime  m_OneTimeLastViewDate;
    TimeSpan  m_OneTimeCooldown;
    bool      m_CanPonyUpsell =                                        true;
    #endregion

    #region CHALLENGE_FTUX_HELPERS
    private const string      SAVE_KEY_FTUX_ENEMIES =                   "FTUXEnemies";
    private const string      SAVE_KEY_ENEMY_ELEMENT                    = "FTUXEnemyElements";
    private const string      SAVE_KEY_LEVELING_FTUX                    = "FTUXLeveling";
    private const string      SAVE_KEY_FRONT_LINE_ATTACK                = "FTUXFrontLineAttack";
    private const string      SAVE_KEY_2ND_PONY                         = "FTUX2ndPony";
    private const string      HAS_PLAYED_BOMB_FTUX                      = "FTUX_Bomb";

    /// <summary>
    /// Enemy IDs whose gamepiece FTUX has been shown, saved as one string like the stat VO list.
    /// </summary>
    List<string>              m_EnemyFTUXList                     =     new List<string>();

    bool                      m_HasCompletedFrontLineAttackFTUX   =     false;
    bool                      m_HasCompletedEnemyElementFTUX      = false;
    bool                      m_HasCompleted2ndPonyFTUX           = false;
    bool                      m_HasCompletedLevelingFTUX          = false;
    bool                      m_HasPlayedBombFTUX                 = false;
    #endregion

    #region MAP_LOCATION_REVEAL
    private const string        MAP_LOCATION_REVEAL_KEY                         = "MapLocationReveal";
    private const string        MAP_FTUX_COMPLETE_KEY                           = "MapFTUXComplete";
    private const string        MAP_PROGRESSION_BAR_RESET_COMPLETE              = "MapProgressionbarResetComplete";

    private int                 m_UnlockedMapLocation                           = 0;
    private bool                m_IsMapFTUXComplete                             = false;
    private bool                m_HasMapProgressionResetBeenShown               = false;
    #endregion

    #region ManagerAccessors

    /// <summary>
    /// Write-through accessors: each setter updates the cache and saves at once. IsInitialLaunch
    /// and the first daily reward flag are not registered as cloud keys, so they stay on this
    /// device.
    /// </summary>
    public bool IsInitialLaunch
    {
        get { return m_IsInitialLaunch; }
        set
        {
            m_IsInitialLaunch = value;
            Save(IS_INITIAL_LAUNCH_SAVE_KEY, m_IsInitialLaunch);
        }
    }
    public bool HasSeenTwilightReveal
    {
        get { return m_HasSeenTwilightReveal; }
        set
        {
            m_HasSeenTwilightReveal = value;
            Save(TWILIGHT_REVEAL_SAVE_KEY, m_HasSeenTwilightReveal);
        }
    }
    /// <summary>
    /// The change guard skips the write when the value is unchanged; the other accessors in this
    /// region write on every set.
    /// </summary>
    public bool HasSeenMasterPayoff
    {
        get { return m_HasSeenMasterPayoff; }
        set
        {
            if(m_HasSeenMasterPayoff != value)
            {
                m_HasSeenMasterPayoff = value;
                Save(SAVE_KEY_HAS_SEEN_MASTER_PAYOFF, m_HasSeenMasterPayoff);
            }
        }
    }
    public string PurchasedPony
    {
        get { return m_PurchasedPony; }
        set
        {
            m_PurchasedPony = value;
            Save(PURCHASED_PONY_KEY, m_PurchasedPony);
        }
    }
    public bool CollectedFirstDailyReward
    {
        get { return m_CollectedFirstDailyReward; }
        set
        {
            m_CollectedFirstDailyReward = value;
            Save(HAS_COLLECTED_FIRST_REWARD, m_CollectedFirstDailyReward);
        }
    }
    #endregion

    #region Function

    #region DoorState

    /// <summary>
    /// Doors without a loaded entry count as already revealed: an unknown ID returns true rather
    /// than false.
    /// </summary>
    public bool HasCompletedDoorReveal(string doorID)
    {
        if (m_HasCompletedDoorReveal.ContainsKey(doorID))
        {
            return m_HasCompletedDoorReveal[doorID];
        }
        return true;
    }

    /// <summary>
    /// Only doors listed in NEW_OVERWORLD_DOOR_REVEAL_KEYS are cached and saved under their mapped
    /// key. Other IDs are only logged, so HasCompletedDoorReveal keeps returning true for them.
    /// </summary>
    public void SaveDoorReveal(string doorID, bool state)
    {
        if (NEW_OVERWORLD_DOOR_REVEAL_KEYS.ContainsKey(doorID))
        {
            if (m_HasCompletedDoorReveal.ContainsKey(doorID))
            {
                m_HasCompletedDoorReveal[doorID] = state;
            }
            else
            {
                m_HasCompletedDoorReveal.Add(doorID, state);
            }
            Save(NEW_OVERWORLD_DOOR_REVEAL_KEYS[doorID], m_HasCompletedDoorReveal[doorID]);
        }
        else
        {
            Debug.LogWarning(doorID + " does not have a save key.  Please add a save key if you wish to save this door's state");
        }
    }

    /// <summary>
    /// After the loop, every mapped door is cached and saved as false.
    /// </summary>
    public void ResetDoorRevealStates()
    {
        m_HasCompletedDoorReveal.Clear();

        foreach (string key in NEW_OVERWORLD_DOOR_REVEAL_KEYS.Keys)
        {
            SaveDoorReveal(key, false);
        }
    }

    #endregion

    /// <summary>
    /// Fills every cached field. Each group registers its own cloud keys before reading, except the
    /// initial launch and daily reward flags, which are read from local storage only.
    /// </summary>
    private void LoadImpl()
    {
        LoadFTUX();
        LoadMapKeys();
        LoadChallengeFTUX();
        LoadUpsell();
        LoadDoorRevealStates();
        LoadIsInitialLaunch();
        LoadTwilightRevealState();
        LoadMasterPayoff();
        LoadPurchasedPony();
        LoadCollectedDailyReward();
    }

    /// <summary>
    /// Defaults to true, so a device with nothing stored is treated as a first launch.
    /// </summary>
    private void LoadIsInitialLaunch()
    {
        m_IsInitialLaunch = Load(IS_INITIAL_LAUNCH_SAVE_KEY, true);
    }


    /// <summary>
    /// Registers each mapped door's save key as a cloud key, then caches its state, which defaults
    /// to false when nothing is stored.
    /// </summary>
    private void LoadDoorRevealStates()
    {
        foreach (string key in NEW_OVERWORLD_DOOR_REVEAL_KEYS.Keys)
        {
            AddCloudKey(NEW_OVERWORLD_DOOR_REVEAL_KEYS[key], false);

            if (m_HasCompletedDoorReveal.ContainsKey(key))
            {
                m_HasCompletedDoorReveal[key] = Load(NEW_OVERWORLD_DOOR_REVEAL_KEYS[key], false);
            }
            else
            {
                m_HasCompletedDoorReveal.Add(key, Load(NEW_OVERWORLD_DOOR_REVEAL_KEYS[key], false));
            }
        }
    }

    private void LoadTwilightRevealState()
    {
        AddCloudKey(TWILIGHT_REVEAL_SAVE_KEY, false);
        m_HasSeenTwilightReveal = Load(TWILIGHT_REVEAL_SAVE_KEY, false);
    }

    private void LoadMasterPayoff()
    {
        AddCloudKey(SAVE_KEY_HAS_SEEN_MASTER_PAYOFF, false);
        m_HasSeenMasterPayoff = Load(SAVE_KEY_HAS_SEEN_MASTER_PAYOFF, false);
    }

    private void LoadPurchasedPony()
    {
        AddCloudKey(PURCHASED_PONY_KEY, false);
        m_PurchasedPony = Load(PURCHASED_PONY_KEY, string.Empty);
    }

    private void LoadCollectedDailyReward()
    {
        // Not registered as a cloud key, so this read sees local storage only.
        m_CollectedFirstDailyReward = Load(HAS_COLLECTED_FIRST_REWARD, false);
    }

    #region FTUX

    /// <summary>
    /// when player first enters the classroom, this will turn false
    /// </summary>
    public bool Hallway1FTUX
    {
        get { return m_Hallway1FTUX; }
        set
        {
            m_Hallway1FTUX = value;
            Save(HALLWAY1_FTUX_KEY, m_Hallway1FTUX);
        }
    }

    ///this happens after first challenge and is turned false after you talk to twilight post challenge
    public bool TwilightSparkleChallengeDialogFTUX
    {
        get { return m_TwilightSparkleChallengeDialogFTUX; }
        set
        {
            m_TwilightSparkleChallengeDialogFTUX = value;
            Save(TWILIGHT_SPARKLE_CHALLENGE_DIALOG_FTUX_KEY, m_TwilightSparkleChallengeDialogFTUX);
        }
    }

    public bool TwilightSparklePostChallengeFTUX
    {
        get { return m_TwilightSparklePostChallengeFTUX; }
        set
        {
            m_TwilightSparklePostChallengeFTUX = value;
            Save(TWILIGHT_POST_CHALLENGE_FTUX_KEY, m_TwilightSparklePostChallengeFTUX);
        }
    }

    public bool ChallengePrepBoostFTUX
    {
        get { return m_ChallengePrepBoostFTUX; }
        set
        {
            m_ChallengePrepBoostFTUX = value;
            Save(CHALLENGE_PREP_BOOST_FTUX_KEY, m_ChallengePrepBoostFTUX);
        }
    }

    public bool ChallengePrepSpecialInfoFTUX
    {
        get { return m_ChallengePrepSpecialInfoFTUX; }
        set
        {
            m_ChallengePrepSpecialInfoFTUX = value;
            Save(CHALLENGE_PREP_SPECIAL_INFO_FTUX_KEY, m_ChallengePrepSpecialInfoFTUX);
        }
    }

    public bool HasCollectedFTUXHiddenItem
    {
        get { return m_HasCollectedFTUXHiddenItem; }
        set
        {
            m_HasCollectedFTUXHiddenItem = value;
            Save(HAS_COLLECTED_FTUX_HIDDEN_ITEM_KEY, m_HasCollectedFTUXHiddenItem);
        }
    }

    public bool FirstTimePocketPonyLevelUp
    {
        get { return m_FirstTimePocketPonyLevelUp; }
        set
        {
            m_FirstTimePocketPonyLevelUp = value;
            Save(FIRST_TIME_POCKET_PONY_LEVEL_UP, m_FirstTimePocketPonyLevelUp);
        }
    }

    public bool HasSeenDioramaPonyRevealFTUX
    {
        get { return m_HasSeenDioramaPonyRevealFTUX; }
        set
        {
            m_HasSeenDioramaPonyRevealFTUX = value;
            Save(HAS_SEEN_DIORAMA_PONY_REVEAL_FTUX, m_HasSeenDioramaPonyRevealFTUX);
        }
    }

    public bool HasSeenMasterPanelFTUX
    {
        get { return m_HasSeenMasterPanelFTUX; }
        set
        {
            m_HasSeenMasterPanelFTUX = value;
            Save(HAS_SEEN_MASTER_PANEL_FTUX, m_HasSeenMasterPanelFTUX);
        }
    }

    public bool HasSeenRankUpPayoff
    {
        get { return m_HasSeenRankUpPayoff;  }
        set
        {
            m_HasSeenRankUpPayoff = value;
            Save(HAS_SEEN_RANK_UP_PAYOFF, m_HasSeenRankUpPayoff);
        }
    }

    public bool HasSeenLastNpcDialogFTUX
    {
        get { return m_HasSeenLastNpcDialogFTUX;    }
        set
        {
            m_HasSeenLastNpcDialogFTUX = value;
            Save(HAS_SEEN_LAST_NPC_DIALOG_FTUX, m_HasSeenLastNpcDialogFTUX);
        }
    }

    public bool FirstTimeMasterMissionUnlocked
    {
        get { return m_FirstTimeMasterMissionUnlocked; }
        set
        {
            m_FirstTimeMasterMissionUnlocked = value;
            Save(FIRST_TIME_MASTER_MISSION_UNLOCKED, m_FirstTimeMasterMissionUnlocked);
        }
    }

    /// <summary>
    /// Only SetGrindingFTUXStep and ResetFTUX in this class change it; the private setter saves the
    /// int under the grinding FTUX key.
    /// </summary>
    public int GrindingFTUXCount
    {
        get { return m_GrindingFTUXCount; }
        private set
        {
            m_GrindingFTUXCount = value;
            Save(HAS_SEEN_OVERWORLD_GRINDING_FTUX_KEY, m_GrindingFTUXCount);
        }
    }

    public bool IsInPostGrindFTUX
    {
        get { return m_IsInPostGrindFTUX; }
        set { m_IsInPostGrindFTUX = value; }
    }

    public bool HasSeenPostGrindFTUX
    {
        get { return m_HasSeenPostGrindFTUX; }
        set
        {
            m_HasSeenPostGrindFTUX = value;
            Save(HAS_SEEN_POST_GRIND_FTUX_KEY, m_HasSeenPostGrindFTUX);
        }
    }

    /// <summary>
    /// From here on most setters skip the save when the value is unchanged, so setting the same
    /// value twice costs no write.
    /// </summary>
    public bool HasSeenPonyShortcutFTUX
    {
        get { return m_HasSeenPonyShortcutFTUX; }
        set
        {
            if (m_HasSeenPonyShortcutFTUX != value)
            {
                m_HasSeenPonyShortcutFTUX = value;
                Save(PONY_SHORTCUT_FTUX_KEY, m_HasSeenPonyShortcutFTUX);
            }
        }
    }

    public bool HasSeenQuestsMapFtux
    {
        get { return m_HasSeenQuestsMapFtux; }
        set
        {
            if (m_HasSeenQuestsMapFtux != value)
            {
                m_HasSeenQuestsMapFtux = value;
                Save(HAS_SEEN_QUESTS_MAP_FTUX, m_HasSeenQuestsMapFtux);
            }
        }
    }

    public bool HasSeenQuestsCollectFtux
    {
        get { return m_HasSeenQuestsCollectFtux; }
        set
        {
            if (m_HasSeenQuestsCollectFtux != value)
            {
                m_HasSeenQuestsCollectFtux = value;
                Save(HAS_SEEN_QUESTS_COLLECT_FTUX, m_HasSeenQuestsCollectFtux);
            }
        }
    }

    public bool HasSeenFirstDuplicatePony
    {
        get { return m_HasSeenFirstDuplicatePony; }
        set
        {
            if (m_HasSeenFirstDuplicatePony != value)
            {
                m_HasSeenFirstDuplicatePony = value;
                Save(HAS_SEEN_FIRST_DUPLICATE_PONY, m_HasSeenFirstDuplicatePony);
            }
        }
    }

    public bool DuplicatePonyExplained
    {
        get { return m_DuplicatePonyExplained; }
        set
        {
            if (m_DuplicatePonyExplained != value)
            {
                m_DuplicatePonyExplained = value;
                Save(DUPLICATE_PONY_EXPLAINED, m_DuplicatePonyExplained);
            }
        }
    }

    public bool HasSeenDiscordFtuxPopup
    {
        get { return m_HasSeenDiscordFtuxPopup; }
        set
        {
            if (m_HasSeenDiscordFtuxPopup != value)
            {
                m_HasSeenDiscordFtuxPopup = value;
                Save(HAS_SEEN_DISCORD_FTUX_POPUP, m_HasSeenDiscordFtuxPopup);
            }
        }
    }

    public bool HasSeenDiscordBitsButton
    {
        get { return m_HasSeenDiscordBitsButton; }
        set
        {
            if (m_HasSeenDiscordBitsButton != value)
            {
                m_HasSeenDiscordBitsButton = value;
                Save(HAS_SEEN_DISCORD_BITS_BUTTON, m_HasSeenDiscordBitsButton);
            }
        }
    }

    public bool HasSeenDiscordChallengeIcon
    {
        get { return m_HasSeenDiscordChallengeIcon; }
        set
        {
            if (m_HasSeenDiscordChallengeIcon != value)
            {
                m_HasSeenDiscordChallengeIcon = value;
                Save(HAS_SEEN_DISCORD_CHALLENGE_ICON_FTUX, m_HasSeenDiscordChallengeIcon);
            }
        }
    }

    public bool HasSeenDiscordNavIcon
    {
        get { return m_HasSeenDiscordNavIcon; }
        set
        {
            if (m_HasSeenDiscordNavIcon != value)
            {
                m_HasSeenDiscordNavIcon = value;
                Save(HAS_SEEN_DISCORD_NAV_ICON_FTUX, m_HasSeenDiscordNavIcon);
            }
        }
    }

    public bool HasSeenDiscordEnemyTally
    {
        get { return m_HasSeenDiscordEnemyTally; }
        set
        {
            if (m_HasSeenDiscordEnemyTally != value)
            {
                m_HasSeenDiscordEnemyTally = value;
                Save(HAS_SEEN_DISCORD_ENEMY_TALLY_FTUX, m_HasSeenDiscordEnemyTally);
            }
        }
    }

    public bool HasSeenDiscordTimerFTUX
    {
        get { return m_HasSeenDiscordTimerFTUX; }
        set
        {
            if (m_HasSeenDiscordTimerFTUX != value)
            {
                m_HasSeenDiscordTimerFTUX = value;
                Save(HAS_SEEN_DISCORD_TIMER_FTUX, m_HasSeenDiscordTimerFTUX);
            }
        }
    }

    public bool HasSeenWheelSpinner
    {
        get { return m_HasSeenWheelSpinner; }
        set
        {
            if (m_HasSeenWheelSpinner != value)
            {
                m_HasSeenWheelSpinner = value;
                Save(HAS_SEEN_WHEEL_SPINNER, m_HasSeenWheelSpinner);
            }
        }
    }

    public bool HasSeenDiscordReplayFTUX
    {
        get { return m_HasSeenDiscordReplayFTUX; }
        set
        {
            if (m_HasSeenDiscordReplayFTUX != value)
            {
                m_HasSeenDiscordReplayFTUX = value;
                Save(HAS_SEEN_DISCORD_REPLAY_FTUX, m_HasSeenDiscordReplayFTUX);
            }
        }
    }

    public bool FirstTimeDioramaComplete
    {
        get { return m_FirstTimeDioramaComplete; }
        set
        {
            if (m_FirstTimeDioramaComplete != value)
            {
                m_FirstTimeDioramaComplete = value;
                Save(FIRST_TIME_DIORAMA_COMPLETE, m_FirstTimeDioramaComplete);
            }
        }
    }

    public bool HasSeenDioramaChestFTUX
    {
        get { return m_HasSeenDioramaChestFTUX; }
        set
        {
            if (m_HasSeenDioramaChestFTUX != value)
            {
                m_HasSeenDioramaChestFTUX = value;
                Save(HAS_SEEN_DIORAMA_CHEST_FTUX, m_HasSeenDioramaChestFTUX);
            }
        }
    }

    public bool HasCompletedFaintFtux
    {
        get { return m_HasCompletedFaintFtux; }
        set
        {
            if (m_HasCompletedFaintFtux != value)
            {
                m_HasCompletedFaintFtux = value;
                Save(HAS_COMPLETED_FAINT_FTUX, m_HasCompletedFaintFtux);
            }
        }
    }

    public bool HasSeenDailyBonusFTUX
    {
        get { return m_HasSeenDailyBonusFTUX; }
        set
        {
            if (m_HasSeenDailyBonusFTUX != value)
            {
                m_HasSeenDailyBonusFTUX = value;
                Save(HAS_SEEN_DAILY_BONUS_FTUX, m_HasSeenDailyBonusFTUX);
            }
        }
    }

    /// <summary>
    /// Puts every FTUX flag back to its fresh-install value and saves it, resets the map keys, and
    /// saves an empty stat VO list. Guarded setters skip the write for flags already at their reset
    /// value. Challenge FTUX, upsell and door states are not reset here.
    /// </summary>
    public void ResetFTUX()
    {
        Hallway1FTUX = true;
        TwilightSparklePostChallengeFTUX = true;
        TwilightSparkleChallengeDialogFTUX = true;
        ChallengePrepBoostFTUX = true;
        ChallengePrepSpecialInfoFTUX = true;
        HasCollectedFTUXHiddenItem = false;
        FirstTimePocketPonyLevelUp = true;
        HasSeenDioramaPonyRevealFTUX = false;
        HasSeenMasterPanelFTUX = false;
        HasSeenRankUpPayoff = false;
        HasSeenLastNpcDialogFTUX = false;
        FirstTimeMasterMissionUnlocked = true;
        GrindingFTUXCount = 0;
        HasSeenPostGrindFTUX = false;
        HasSeenPonyShortcutFTUX = false;
        HasSeenQuestsMapFtux = false;
        HasSeenQuestsCollectFtux = false;
        HasSeenFirstDuplicatePony = false;
        DuplicatePonyExplained = false;
        HasSeenDiscordFtuxPopup = false;
        HasSeenDiscordBitsButton = false;
        HasSeenDiscordChallengeIcon = false;
        HasSeenDiscordNavIcon = false;
        HasSeenDiscordEnemyTally = false;
        HasSeenDiscordTimerFTUX = false;
        HasSeenWheelSpinner = false;
        HasSeenDiscordReplayFTUX = false;
        FirstTimeDioramaComplete = true;
        HasSeenDioramaChestFTUX = false;
        HasCompletedFaintFtux = false;
        HasSeenDailyBonusFTUX = false;

        ResetMap();

        m_StatFTUXVOList.Clear();
        SaveStatVOFTUXList();
    }

    /// <summary>
    /// HALLWAY_1 counts as in FTUX while any of its three pending flags is still true; every other
    /// location returns false.
    /// </summary>
    public bool IsLocationInFTUX(eLocationId location)
    {
        if (location == eLocationId.HALLWAY_1)
        {
            return Hallway1FTUX || TwilightSparkleChallengeDialogFTUX || TwilightSparklePostChallengeFTUX;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Stores the step's underlying int; PLAY_CHALLENGE_VO saves 4 and COMPLETE saves 6.
    /// </summary>
    public void SetGrindingFTUXStep(eGrindingFTUXSteps step)
    {
        GrindingFTUXCount = (int)step;
    }

    /// <summary>
    /// The black panel hides Missions/Challenege buttons in large part on the first Oranament Hallway load.
    /// There are some situations where we don't show the buttons and let the launching FTUXs take over.
    /// </summary>
    /// <returns><c>true</c> this FTUX is finished, <c>false</c> this FTUX is still running.</returns>
    /// <param name="location">Location.</param>
    public bool ShowMissionsForLocation(eLocationId location)
    {
        // Missions show in HALLWAY_1 only after Hallway1FTUX has turned false; every other
        // location returns true.
        if (location == eLocationId.HALLWAY_1)
        {
            return !Hallway1FTUX;
        }
        return true;
    }

    /// <summary>
    /// Values run from 0 to 6 in declaration order and are saved as ints, so inserting or
    /// reordering members changes what stored counts mean.
    /// </summary>
    public enum eGrindingFTUXSteps
    {
        SHOW_WHITE_STAR_ICON = 0,
        PLAY_LOCKED_MISSION_CIRCLE_HINT,
        PLAY_REPLAY_CIRCLE_HINT,
        PLAY_CHARACTER_DIALOG_CIRCLE_HINT,
        PLAY_CHALLENGE_VO,
        PLAY_FINAL_VO,
        COMPLETE
    }

    /// <summary>
    /// This refers to the stat VO FTUX, when the new snap challenge system was created.
    /// This was the VO that played when we showed what each stat does.  Because they had
    /// little to do with each other, this ftux played once PER STAT
    /// </summary>
    /// <returns><c>true</c>Player has played the Challenge VO <c>false</c>Player has not.</returns>
    /// <param name="statID">String that represents the stat VO</param>
    public bool HasPlayedStatVO(string statID)
    {
        return m_StatFTUXVOList.Contains(statID);
    }

    /// <summary>
    /// Adds the ID once and saves the whole list each time; a repeat ID causes no write.
    /// </summary>
    public void CompletedNewStatVOFTUX(string statID)
    {
        if (!m_StatFTUXVOList.Contains(statID))
        {
            m_StatFTUXVOList.Add(statID);
            SaveStatVOFTUXList();
        }
    }

    /// <summary>
    /// Registers all FTUX keys as cloud keys, reads each flag with its fresh-install default, then
    /// appends the saved stat VO IDs to m_StatFTUXVOList.
    /// </summary>
    private void LoadFTUX()
    {
        AddCloudSaveKeys_FTUX();

        // These defaults match the field initialisers: pending steps default to true and seen
        // flags to false.
        m_Hallway1FTUX = Load(HALLWAY1_FTUX_KEY, true);
        m_TwilightSparklePostChallengeFTUX = Load(TWILIGHT_POST_CHALLENGE_FTUX_KEY, true);
        m_TwilightSparkleChallengeDialogFTUX = Load(TWILIGHT_SPARKLE_CHALLENGE_DIALOG_FTUX_KEY, true);
        m_HasSeenLastNpcDialogFTUX = Load(HAS_SEEN_LAST_NPC_DIALOG_FTUX, false);

        m_GrindingFTUXCount = Load(HAS_SEEN_OVERWORLD_GRINDING_FTUX_KEY, 0);
        m_HasSeenPostGrindFTUX = Load(HAS_SEEN_POST_GRIND_FTUX_KEY, false);

        m_HasSeenMasterPanelFTUX = Load(HAS_SEEN_MASTER_PANEL_FTUX, false);
        m_FirstTimeMasterMissionUnlocked = Load(FIRST_TIME_MASTER_MISSION_UNLOCKED, true);

        m_ChallengePrepBoostFTUX = Load(CHALLENGE_PREP_BOOST_FTUX_KEY, true);
        m_ChallengePrepSpecialInfoFTUX = Load(CHALLENGE_PREP_SPECIAL_INFO_FTUX_KEY, true);

        m_HasSeenRankUpPayoff = Load(HAS_SEEN_RANK_UP_PAYOFF, false);

        m_FirstTimePocketPonyLevelUp = Load(FIRST_TIME_POCKET_PONY_LEVEL_UP, true);
        m_HasSeenDioramaPonyRevealFTUX = Load(HAS_SEEN_DIORAMA_PONY_REVEAL_FTUX, false);
        m_FirstTimeDioramaComplete = Load(FIRST_TIME_DIORAMA_COMPLETE, true);
        m_HasSeenDioramaChestFTUX = Load(HAS_SEEN_DIORAMA_CHEST_FTUX, false);
        m_HasSeenQuestsMapFtux = Load(HAS_SEEN_QUESTS_MAP_FTUX, false);
        m_HasSeenQuestsCollectFtux = Load(HAS_SEEN_QUESTS_COLLECT_FTUX, false);
        m_HasSeenFirstDuplicatePony = Load(HAS_SEEN_FIRST_DUPLICATE_PONY, false);
        m_DuplicatePonyExplained = Load(DUPLICATE_PONY_EXPLAINED, false);

        m_HasCollectedFTUXHiddenItem = Load(HAS_COLLECTED_FTUX_HIDDEN_ITEM_KEY, false);
        m_HasSeenPonyShortcutFTUX = Load(PONY_SHORTCUT_FTUX_KEY, false);

        m_HasCompletedFaintFtux = Load(HAS_COMPLETED_FAINT_FTUX, false);

        m_HasSeenDiscordFtuxPopup = Load(HAS_SEEN_DISCORD_FTUX_POPUP, false);
        m_HasSeenDiscordBitsButton = Load(HAS_SEEN_DISCORD_BITS_BUTTON, false);
        m_HasSeenDiscordChallengeIcon = Load(HAS_SEEN_DISCORD_CHALLENGE_ICON_FTUX, false);
        m_HasSeenDiscordNavIcon = Load(HAS_SEEN_DISCORD_NAV_ICON_FTUX, false);
        m_HasSeenDiscordEnemyTally = Load(HAS_SEEN_DISCORD_ENEMY_TALLY_FTUX, false);
        m_HasSeenDiscordTimerFTUX = Load(HAS_SEEN_DISCORD_TIMER_FTUX, false);
        m_HasSeenWheelSpinner = Load(HAS_SEEN_WHEEL_SPINNER, false);
        m_HasSeenDiscordReplayFTUX = Load(HAS_SEEN_DISCORD_REPLAY_FTUX, false);

        m_HasSeenDailyBonusFTUX = Load(HAS_SEEN_DAILY_BONUS_FTUX, false);

        LoadPlayedStatVOList();
    }

    /// <summary>
    /// Parses the saved string with SaveUtilities.StringToList and drops empty entries, so a
    /// missing key adds nothing. Entries are appended to the current list rather than replacing it.
    /// </summary>
    private void LoadPlayedStatVOList()
    {
        string stringList = string.Empty;
        List<string> saveList = new List<string>();

        stringList = Load(LEVEL_UP_STAT_INCREASE_PLAYED_VO_KEY, string.Empty);
        saveList = SaveUtilities.StringToList(stringList);
        saveList.RemoveAll(string.IsNullOrEmpty);

        for (int i = 0; i < saveList.Count; ++i)
        {
            m_StatFTUXVOList.Add(saveList[i]);
        }
    }

    /// <summary>
    /// Writes the whole list as one string under a cloud key, so each change is mirrored to the
    /// cloud and flagged pending.
    /// </summary>
    private void SaveStatVOFTUXList()
    {
        Save(LEVEL_UP_STAT_INCREASE_PLAYED_VO_KEY, SaveUtilities.ListToString(m_StatFTUXVOList));
    }

    /// <summary>
    /// Every FTUX key, the stat VO list included, is mirrored to the cloud; none of them is
    /// registered as secure.
    /// </summary>
    private void AddCloudSaveKeys_FTUX()
    {
        AddCloudKey(HALLWAY1_FTUX_KEY, false);
        AddCloudKey(TWILIGHT_POST_CHALLENGE_FTUX_KEY, false);
        AddCloudKey(TWILIGHT_SPARKLE_CHALLENGE_DIALOG_FTUX_KEY, false);
        AddCloudKey(CHALLENGE_PREP_BOOST_FTUX_KEY, false);
        AddCloudKey(CHALLENGE_PREP_SPECIAL_INFO_FTUX_KEY, false);
        AddCloudKey(HAS_COLLECTED_FTUX_HIDDEN_ITEM_KEY, false);
        AddCloudKey(FIRST_TIME_POCKET_PONY_LEVEL_UP, false);
        AddCloudKey(HAS_SEEN_DIORAMA_PONY_REVEAL_FTUX, false);
        AddCloudKey(HAS_SEEN_MASTER_PANEL_FTUX, false);
        AddCloudKey(HAS_SEEN_RANK_UP_PAYOFF, false);
        AddCloudKey(HAS_SEEN_LAST_NPC_DIALOG_FTUX, false);
        AddCloudKey(FIRST_TIME_MASTER_MISSION_UNLOCKED, false);
        AddCloudKey(HAS_SEEN_OVERWORLD_GRINDING_FTUX_KEY, false);
        AddCloudKey(HAS_SEEN_POST_GRIND_FTUX_KEY, false);
        AddCloudKey(PONY_SHORTCUT_FTUX_KEY, false);
        AddCloudKey(LEVEL_UP_STAT_INCREASE_PLAYED_VO_KEY, false);
        AddCloudKey(HAS_SEEN_QUESTS_MAP_FTUX, false);
        AddCloudKey(HAS_SEEN_QUESTS_COLLECT_FTUX, false);
        AddCloudKey(HAS_SEEN_FIRST_DUPLICATE_PONY, false);
        AddCloudKey(DUPLICATE_PONY_EXPLAINED, false);
        AddCloudKey(HAS_SEEN_DISCORD_FTUX_POPUP, false);
        AddCloudKey(HAS_SEEN_DISCORD_BITS_BUTTON, false);
        AddCloudKey(HAS_SEEN_DISCORD_CHALLENGE_ICON_FTUX, false);
        AddCloudKey(HAS_SEEN_DISCORD_NAV_ICON_FTUX, false);
        AddCloudKey(HAS_SEEN_DISCORD_ENEMY_TALLY_FTUX, false);
        AddCloudKey(HAS_SEEN_DISCORD_TIMER_FTUX, false);
        AddCloudKey(HAS_SEEN_WHEEL_SPINNER, false);
        AddCloudKey(HAS_SEEN_DISCORD_REPLAY_FTUX, false);
        AddCloudKey(FIRST_TIME_DIORAMA_COMPLETE, false);
        AddCloudKey(HAS_SEEN_DIORAMA_CHEST_FTUX, false);
        AddCloudKey(HAS_COMPLETED_FAINT_FTUX, false);
        AddCloudKey(HAS_SEEN_DAILY_BONUS_FTUX, false);
    }

    #endregion

    #region PONY_UPSELL

    public bool HasSeenInitialSlotUpsell
    {
        get { return m_HasSeenInitialSlotUpsell; }
        set
        {
            if (m_HasSeenInitialSlotUpsell != value)
            {
                m_HasSeenInitialSlotUpsell = value;
                Save(SAVE_KEY_HAS_SEEN_INITIAL_SLOT_UPSELL, m_HasSeenInitialSlotUpsell);
            }
        }
    }

    /// <summary>
    /// The loop counters are written on every set, even when unchanged.
    /// </summary>
    public int NonGrindGameLoopsCompleted
    {
        get { return m_NonGrindGameLoopsCompleted; }
        set
        {
            m_NonGrindGameLoopsCompleted = value;
            Save(SAVE_KEY_NON_GRIND_PLAY_LOOPS_COMPLETED, m_NonGrindGameLoopsCompleted);
        }
    }

    public bool TriggerOneTimeUpsellOnRelaunch
    {
        get { return m_TriggerOneTimeOnRelaunch; }
        set
        {
            if (m_TriggerOneTimeOnRelaunch != value)
            {
                m_TriggerOneTimeOnRelaunch = value;
                Save(TRIGGER_ONE_TIME_UPSELL_ON_RELAUNCH, m_TriggerOneTimeOnRelaunch);
            }
        }
    }

    public int GrindGameLoopsCompleted
    {
        get { return m_GrindGameLoopsCompleted; }
        set
        {
            m_GrindGameLoopsCompleted = value;
            Save(SAVE_KEY_GRIND_PLAY_LOOPS_COMPLETED, m_GrindGameLoopsCompleted);
        }
    }

    /// <summary>
    ///     Returns true if there has been a 1:1 one time popup in the cooldown
    ///     period, false if the last one time popup is now too old and ready
    ///     for a new one.
    /// </summary>
    public bool HasSeenOneTimeOfferPopupRecently
    {
        // Reloads both inputs on every read. With a one-day cooldown and a last view 30 hours ago,
        // 30 h < 24 h is false, so the result is false. A missing or unreadable date becomes the
        // current time, giving true for any positive cooldown. An unreadable cooldown becomes
        // TimeSpan.MaxValue, giving true.
        get
        {
            LoadOneTimeLastView();
            LoadOneTimeCooldown();

            bool timeFromLastViewLessThanCooldown = (TimeUtilities.CurrentTime - m_OneTimeLastViewDate) < m_OneTimeCooldown;

            return timeFromLastViewLessThanCooldown;
        }
    }

    /// <summary>
    /// Needs both the saved flag and the remote config value, which defaults to true when absent;
    /// the setter only changes the saved flag.
    /// </summary>
    public bool CanPonyUpsell
    {
        get { return m_CanPonyUpsell && ConfigurationManager.Instance.GetBoolValue(CONFIG_KEY_PONY_UPSELL_ENABLED, true); }
        set
        {
            m_CanPonyUpsell = value;
            Save(SAVE_KEY_CAN_PONY_UPSELL, m_CanPonyUpsell);
        }
    }

    /// <summary>
    /// Saves an empty upsell record with no current or last pony, zero counts, a default DateTime
    /// and discount location None. It then asks the UpsellUtilities singleton to reload and zeroes
    /// the loop counters and flags.
    /// </summary>
    public void ResetUpsell()
    {
        SavePonyUpsell((string)ePocketPonyId.NONE, (string)ePocketPonyId.NONE, 0, default(DateTime), 0, UpsellUtilities.eLocation.None);
        HasSeenInitialSlotUpsell = false;
        Singleton<UpsellUtilities>.Instance.ReloadUpsell();
        NonGrindGameLoopsCompleted = 0;
        TriggerOneTimeUpsellOnRelaunch = false;
        GrindGameLoopsCompleted = 0;
        CanPonyUpsell = true;
    }

    /// <summary>
    /// Packs the upsell fields into one Hashtable, serialises it to JSON and saves it under a
    /// single cloud key, so they are always written together. The end time is stored with
    /// DateTime.ToString and the discount location as its int value.
    /// </summary>
    public void SavePonyUpsell(string currentPony, string lastPony, int grindCount, DateTime endTime, int bannerGrindCount, UpsellUtilities.eLocation currentUpsellDiscountType)
    {
        Hashtable saveHash = new Hashtable();
        saveHash.Add(SAVE_KEY_PONY_UPSELL_CURRENT_PONY, currentPony);
        saveHash.Add(SAVE_KEY_PONY_UPSELL_LAST_PONY, lastPony);
        saveHash.Add(SAVE_KEY_PONY_UPSELL_GRIND_COUNT, grindCount);
        saveHash.Add(SAVE_KEY_PONY_UPSELL_END_TIME, endTime.ToString());
        saveHash.Add(SAVE_KEY_PONY_UPSELL_CURRENT_DISCOUNT, (int)currentUpsellDiscountType);

        Save(SAVE_KEY_PONY_UPSELL, saveHash.toJson());
    }

    /// <summary>
    /// Leaves every ref argument untouched when nothing is saved. Otherwise missing pony fields
    /// come back as NONE, a missing grind count keeps the caller's value, and a missing discount
    /// becomes the enum's value 0.
    /// </summary>
    public void LoadPonyUpsell(ref ePocketPonyId currentPony, ref ePocketPonyId lastPony, ref int grindCount, ref DateTime endTime, ref int bannerGrindCount, ref UpsellUtilities.eLocation currentUpsellDiscountType)
    {
        string json = Load(SAVE_KEY_PONY_UPSELL, string.Empty);
        if (!string.IsNullOrEmpty(json))
        {
            Hashtable loadHash = json.hashtableFromJson();

            string _currentPony = (string)ePocketPonyId.NONE;
            loadHash.TryGetValue(SAVE_KEY_PONY_UPSELL_CURRENT_PONY, ref _currentPony);
            currentPony = (ePocketPonyId)_currentPony;

            _currentPony = (string)ePocketPonyId.NONE;
            loadHash.TryGetValue(SAVE_KEY_PONY_UPSELL_LAST_PONY, ref _currentPony);
            lastPony = (ePocketPonyId)_currentPony;

            loadHash.TryGetValue(SAVE_KEY_PONY_UPSELL_GRIND_COUNT, ref grindCount);

            string tempDate = string.Empty;
            loadHash.TryGetValue(SAVE_KEY_PONY_UPSELL_END_TIME, ref tempDate);
            DateTime parse = TimeUtilities.CurrentTime.ToUniversalTime();
            // DateTime.TryParse assigns parse in every case and sets DateTime.MinValue when the
            // string does not parse, so an absent or unreadable end time comes back as MinValue.
            DateTime.TryParse(tempDate, out parse);
            endTime = parse;

            int tempDiscountInt = 0;
            loadHash.TryGetValue(SAVE_KEY_PONY_UPSELL_CURRENT_DISCOUNT, ref tempDiscountInt);
            currentUpsellDiscountType = (UpsellUtilities.eLocation)tempDiscountInt;
        }
    }

    /// <summary>
    /// Stored with DateTime.ToString and read back by LoadOneTimeLastView with DateTime.TryParse;
    /// the key is not a cloud key, so it stays on this device.
    /// </summary>
    public void SaveOneTimeLastView(DateTime time)
    {
        m_OneTimeLastViewDate = time;
        Save(ONE_TIME_LAST_VIEW_DATE, m_OneTimeLastViewDate.ToString());
    }

    /// <summary>
    /// The cooldown comes from remote configuration as a TimeSpan string, such as "1.00:00:00" for
    /// one day; anything that does not parse becomes TimeSpan.MaxValue.
    /// </summary>
    private void LoadOneTimeCooldown()
    {
        string stringTime = ConfigurationManager.Instance.GetStringValue(ONE_TIME_OFFER_COOLDOWN_CONFIG, String.Empty);

        if (!TimeSpan.TryParse(stringTime, out m_OneTimeCooldown))
        {
            m_OneTimeCooldown = TimeSpan.MaxValue;
        }
    }

    private void LoadOneTimeLastView()
    {
        string stringTime = Load(ONE_TIME_LAST_VIEW_DATE, String.Empty);
        if (!DateTime.TryParse(stringTime, out m_OneTimeLastViewDate))
        {
            m_OneTimeLastViewDate = TimeUtilities.CurrentTime;
        }
    }

    /// <summary>
    /// Restores the upsell counters and flags; the JSON upsell record is read separately by
    /// LoadPonyUpsell.
    /// </summary>
    private void LoadUpsell()
    {
        AddCloudSaveKeys_Upsell();

        m_HasSeenInitialSlotUpsell   = Load(SAVE_KEY_HAS_SEEN_INITIAL_SLOT_UPSELL, false);
        m_NonGrindGameLoopsCompleted = Load(SAVE_KEY_NON_GRIND_PLAY_LOOPS_COMPLETED, 0);
        m_TriggerOneTimeOnRelaunch   = Load(TRIGGER_ONE_TIME_UPSELL_ON_RELAUNCH, false);
        m_GrindGameLoopsCompleted    = Load(SAVE_KEY_GRIND_PLAY_LOOPS_COMPLETED, 0);
        m_CanPonyUpsell              = Load(SAVE_KEY_CAN_PONY_UPSELL, true);
    }

    /// <summary>
    /// Registers the upsell keys for cloud mirroring; the one-time-offer date and the relaunch
    /// trigger are not among them and stay local.
    /// </summary>
    private void AddCloudSaveKeys_Upsell()
    {
        AddCloudKey(SAVE_KEY_PONY_UPSELL, false);
        AddCloudKey(SAVE_KEY_HAS_SEEN_INITIAL_SLOT_UPSELL, false);
        AddCloudKey(SAVE_KEY_NON_GRIND_PLAY_LOOPS_COMPLETED, false);
        AddCloudKey(SAVE_KEY_GRIND_PLAY_LOOPS_COMPLETED, false);
        AddCloudKey(START_GRIND_COUNT, false);
        AddCloudKey(SAVE_KEY_CAN_PONY_UPSELL, false);
    }
    #endregion

    #region CHALLENGE_FTUX

    ///  This is a bit of ftux to encourage the player to sprinkle into their gameplay a second pony
    public bool HasCompleted2ndPonyFTUX
    {
       get { return m_HasCompleted2ndPonyFTUX; }
       set
       {
           if (m_HasCompleted2ndPonyFTUX != value)
           {
               m_HasCompleted2ndPonyFTUX = value;
               Save(SAVE_KEY_2ND_PONY, m_HasCompleted2ndPonyFTUX);
           }
       }
    }

    /// <summary>
    /// When the player goes through FTUXX-3 in the Hallway, this returns and should return true
    /// </summary>
    public bool HasCompletedFrontLineAttackFTUX
    {
        get { return m_HasCompletedFrontLineAttackFTUX; }
        set
        {
            if (m_HasCompletedFrontLineAttackFTUX != value)
            {
                m_HasCompletedFrontLineAttackFTUX = value;
                Save(SAVE_KEY_FRONT_LINE_ATTACK, m_HasCompletedFrontLineAttackFTUX);
            }
        }
    }

    /// <summary>
    /// When the player goes through FTUX-4&5, this returns and should return true.  Returns true as well
    /// if the player has collected a hidden item.
    /// </summary>
    public bool HasCompletedEnemyElementFTUX
    {
        get { return m_HasCompletedEnemyElementFTUX; }
        set
        {
            if (m_HasCompletedEnemyElementFTUX != value)
            {
                m_HasCompletedEnemyElementFTUX = value;
                Save(SAVE_KEY_ENEMY_ELEMENT, m_HasCompletedEnemyElementFTUX);
            }
        }
    }

    /// <summary>
    /// When the player collects 10 coins, this ftux should return true
    /// </summary>
    public bool HasCompletedLevelingFTUX
    {
        get { return m_HasCompletedLevelingFTUX; }
        set
        {
            if (m_HasCompletedLevelingFTUX != value)
            {
                m_HasCompletedLevelingFTUX = value;
                Save(SAVE_KEY_LEVELING_FTUX, m_HasCompletedLevelingFTUX);
            }
        }
    }

    public bool HasPlayedBombFTUX
    {
        get { return m_HasPlayedBombFTUX; }
        set
        {
            if (m_HasPlayedBombFTUX != value)
            {
                m_HasPlayedBombFTUX = value;
                Save(HAS_PLAYED_BOMB_FTUX, m_HasPlayedBombFTUX);
            }
        }
    }

    /// <summary>
    /// Empties and saves the enemy list, then clears each challenge flag; the guarded setters write
    /// only the flags that were true.
    /// </summary>
    public void ResetChallengeFTUX()
    {
        m_EnemyFTUXList.Clear();
        SaveEnemyFTUXList();

        HasCompletedEnemyElementFTUX = false;
        HasCompletedFrontLineAttackFTUX = false;
        HasCompleted2ndPonyFTUX = false;
        HasCompletedLevelingFTUX = false;
        HasPlayedBombFTUX = false;
    }

    public bool HasSeenEnemyFTUX(string enemyId)
    {
        return m_EnemyFTUXList.Contains(enemyId);
    }

    /// <summary>
    /// Same add-once-and-save pattern as the stat VO list; a repeat ID causes no write.
    /// </summary>
    public void CompleteNewGamepieceFTUX(string enemyId)
    {
        if (!m_EnemyFTUXList.Contains(enemyId))
        {
            m_EnemyFTUXList.Add(enemyId);
            SaveEnemyFTUXList();
        }
    }

    private void LoadChallengeFTUX()
    {
        AddCloudSaveKeys_ChallengeFTUX();

        LoadEnemyFTUXList();

        m_HasCompleted2ndPonyFTUX           = Load(SAVE_KEY_2ND_PONY, false);
        m_HasPlayedBombFTUX                 = Load(HAS_PLAYED_BOMB_FTUX, false);
        m_HasCompletedEnemyElementFTUX      = Load(SAVE_KEY_ENEMY_ELEMENT, false);
        m_HasCompletedFrontLineAttackFTUX   = Load(SAVE_KEY_FRONT_LINE_ATTACK, false);
        m_HasCompletedLevelingFTUX          = Load(SAVE_KEY_LEVELING_FTUX, false);
    }


    /// <summary>
    /// Appends the saved IDs to m_EnemyFTUXList after dropping empty entries; a missing key adds
    /// nothing.
    /// </summary>
    private void LoadEnemyFTUXList()
    {
        string stringList = string.Empty;
        List<string> saveList = new List<string>();

        stringList = Load(SAVE_KEY_FTUX_ENEMIES, string.Empty);
        saveList = SaveUtilities.StringToList(stringList);
        saveList.RemoveAll(string.IsNullOrEmpty);

        for (int i = 0; i < saveList.Count; ++i)
        {
            m_EnemyFTUXList.Add(saveList[i]);
        }
    }

    /// <summary>
    /// Stored as one string under a cloud key, like the stat VO list.
    /// </summary>
    private void SaveEnemyFTUXList()
    {
        Save(SAVE_KEY_FTUX_ENEMIES, SaveUtilities.ListToString(m_EnemyFTUXList));
    }

    private void AddCloudSaveKeys_ChallengeFTUX()
    {
        AddCloudKey(SAVE_KEY_FTUX_ENEMIES, false);
        AddCloudKey(SAVE_KEY_ENEMY_ELEMENT, false);
        AddCloudKey(SAVE_KEY_FRONT_LINE_ATTACK, false);
        AddCloudKey(SAVE_KEY_LEVELING_FTUX, false);
        AddCloudKey(SAVE_KEY_2ND_PONY, false);
        AddCloudKey(HAS_PLAYED_BOMB_FTUX, false);
    }

    #endregion

    #region MAP_LOCATION_REVEAL

    /// <summary>
    /// The map setters have no change guard, so ResetMap always saves all three keys.
    /// </summary>
    public int UnlockedMapLocation
    {
        get { return m_UnlockedMapLocation; }
        set
        {
            m_UnlockedMapLocation = value;
            Save(MAP_LOCATION_REVEAL_KEY, m_UnlockedMapLocation);
        }
    }

    public bool IsMapFTUXComplete
    {
        get { return m_IsMapFTUXComplete; }
        set
        {
            m_IsMapFTUXComplete = value;
            Save(MAP_FTUX_COMPLETE_KEY, m_IsMapFTUXComplete);
        }
    }

    public bool HasMapProgressionResetBeenShown
    {
        get { return m_HasMapProgressionResetBeenShown; }
        set
        {
            m_HasMapProgressionResetBeenShown = value;
            Save(MAP_PROGRESSION_BAR_RESET_COMPLETE, m_HasMapProgressionResetBeenShown);
        }
    }

    public void ResetMap()
    {
        UnlockedMapLocation = 0;
        IsMapFTUXComplete = false;
        HasMapProgressionResetBeenShown = false;
    }

    /// <summary>
    /// Registers the three map keys as cloud keys, then reads them with location 0 and both flags
    /// false as defaults.
    /// </summary>
    private void LoadMapKeys()
    {
        AddCloudSaveKeys_Map();

        m_UnlockedMapLocation = Load(MAP_LOCATION_REVEAL_KEY, 0);
        m_IsMapFTUXComplete = Load(MAP_FTUX_COMPLETE_KEY, false);
        m_HasMapProgressionResetBeenShown = Load(MAP_PROGRESSION_BAR_RESET_COMPLETE, false);
    }

    private void AddCloudSaveKeys_Map()
    {
        AddCloudKey(MAP_LOCATION_REVEAL_KEY, false);
        AddCloudKey(MAP_FTUX_COMPLETE_KEY, false);
        AddCloudKey(MAP_PROGRESSION_BAR_RESET_COMPLETE, false);
    }
    #endregion

    #endregion
    #endregion
}
