using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's strings by key, from Resources/Localization/English; a key with no string reads as itself.
/// </summary>
public class LocalizationManager : SingletonComponent<LocalizationManager>
{
  private const string STRINGS_PATH = "Localization/English";
  private const string LANGUAGE_CODE = "en";
  private const string LANGUAGE_KEY = "LocalizationManager_Language";

  private Dictionary<string, string> m_Strings = new Dictionary<string, string>();
  private string m_Language;

  protected override void Initialize()
  {
    base.Initialize();
    InitWithSavedLanguage();

    TextAsset strings = Resources.Load<TextAsset>(STRINGS_PATH);
    if (strings != null)
    {
      m_Strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(strings.text);
    }
  }

  /// <summary>
  /// The code of the player's language, kept in PlayerPrefs; a language switch sets it once its bundles are replaced.
  /// </summary>
  public string Language
  {
    get { return m_Language; }
    set
    {
      m_Language = value;
      PlayerPrefs.SetString(LANGUAGE_KEY, value);
    }
  }

  /// <summary>
  /// Reads back the language the player chose (English until one is set); English strings are the only ones here,
  /// loaded with the manager.
  /// </summary>
  public void InitWithSavedLanguage()
  {
    m_Language = PlayerPrefs.GetString(LANGUAGE_KEY, LANGUAGE_CODE);
  }

  public string GetLocalizedString(string key)
  {
    string text;
    return key != null && m_Strings.TryGetValue(key, out text) ? text : key;
  }
}
