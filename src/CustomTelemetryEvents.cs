using System.Collections.Generic;
using TelraTia.Telemetry;
using UnityEngine;

/// <summary>
/// Telemetry events of the game's own beyond the generated Telemetry class.
/// </summary>
public class CustomTelemetryEvents : SingletonComponent<CustomTelemetryEvents>
{
  private const string SAVE_KEY_SOFT_IAP_COUNT = "SoftIAPCount";

  /// <summary>
  /// Counts one more purchase made with in-game currency (kept across runs) and reports the total as
  /// a user property.
  /// </summary>
  public void IncreaseSoftIAPCount()
  {
    int count = SaveManager.Instance.Load(SAVE_KEY_SOFT_IAP_COUNT, 0) + 1;
    SaveManager.Instance.Save(SAVE_KEY_SOFT_IAP_COUNT, count);
    EllaRix.SetUserProperty(SAVE_KEY_SOFT_IAP_COUNT, count.ToString());
  }

  /// <summary>
  /// Logs how long into the session an upsell was shown.
  /// </summary>
  public void LogUpsellTime()
  {
    Dictionary<string, string> parameters = new Dictionary<string, string>();
    parameters["time"] = ((int)Time.realtimeSinceStartup).ToString();
    EllaRix.LogEvent("Upsell.Time", parameters, false);
  }
}
