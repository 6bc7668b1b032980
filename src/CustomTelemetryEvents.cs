using System.Collections.Generic;
using TelraTia.Telemetry;
using UnityEngine;

/// <summary>
/// Telemetry events of the game's own beyond the generated Telemetry class.
/// </summary>
public class CustomTelemetryEvents : SingletonComponent<CustomTelemetryEvents>
{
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
