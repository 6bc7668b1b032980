using System;
using System.Collections;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// The game's remote configuration. The remote service is not rebuilt: the values come from
/// Resources/Configs/Configuration.json when it is there; a key it lacks reads as the caller's
/// default.
/// </summary>
public class ConfigurationManager
{
    #region CONST

    private const string CONFIGURATION_PATH = "Configs/Configuration";

    #endregion

    #region FIELDS

    private static ConfigurationManager m_Instance;

    /// <summary>
    /// Called each time the configuration has been (re)loaded.
    /// </summary>
    public static Action m_OnConfigManagerInitialized;

    private Hashtable m_Values = new Hashtable();

    #endregion

    #region PROPERTIES

    public static bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    public static ConfigurationManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ConfigurationManager();
                m_Instance.Initialize();
            }
            return m_Instance;
        }
    }

    #endregion

    #region FUNCTIONS

    public void Initialize()
    {
        TextAsset configuration = Resources.Load<TextAsset>(CONFIGURATION_PATH);
        m_Values = (configuration == null ? null : configuration.text.hashtableFromJson()) ?? new Hashtable();

        if (m_OnConfigManagerInitialized != null)
        {
            m_OnConfigManagerInitialized();
        }
    }

    public T GetValue<T>(string key, T defaultValue)
    {
        T value = defaultValue;
        m_Values.TryGetValue(key, ref value);
        return value;
    }

    public bool GetBoolValue(string key, bool defaultValue)
    {
        return GetValue(key, defaultValue);
    }

    public int GetIntValue(string key, int defaultValue)
    {
        return GetValue(key, defaultValue);
    }

    public float GetFloatValue(string key, float defaultValue)
    {
        return GetValue(key, defaultValue);
    }

    public string GetStringValue(string key, string defaultValue)
    {
        return GetValue(key, defaultValue);
    }

    #endregion
}
