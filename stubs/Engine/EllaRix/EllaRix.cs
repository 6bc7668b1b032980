// Stand-in for the EllaRix analytics SDK (outside code, not rebuilt): it records each event it is given
// and logs it as one line; nothing is sent anywhere.
using System.Collections.Generic;
using System.Linq;

namespace TelraTia.Telemetry
{
  public static class EllaRix
  {
    /// <summary>One recorded event: its name and parameters.</summary>
    public sealed class Event
    {
      public string Name;
      public Dictionary<string, string> Parameters;
    }

    /// <summary>The events logged so far, oldest first.</summary>
    public static readonly List<Event> Events = new List<Event>();

    public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool ignoreWhitelist)
    {
      Events.Add(new Event { Name = eventName, Parameters = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters) });
      UnityEngine.Debug.Log("[EllaRix] " + eventName + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
    }
  }
}
