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

  private Dictionary<string, string> m_Strings = new Dictionary<string, string>();

  protected override void Initialize()
  {
    base.Initialize();

    TextAsset strings = Resources.Load<TextAsset>(STRINGS_PATH);
    if (strings != null)
    {
      m_Strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(strings.text);
    }
  }

  /// <summary>
  /// The code of the language the strings are in.
  /// </summary>
  public string Language
  {
    get { return LANGUAGE_CODE; }
  }

  /// <summary>
  /// Loads the strings of the language the player chose; English is the only one here, loaded with the manager.
  /// </summary>
  public void InitWithSavedLanguage()
  {
  }

  public string GetLocalizedString(string key)
  {
    string text;
    return key != null && m_Strings.TryGetValue(key, out text) ? text : key;
  }
}
