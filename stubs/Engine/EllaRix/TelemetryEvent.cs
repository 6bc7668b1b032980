// Stand-in for the EllaRix SDK's TelemetryEvent (outside code): an event's name and parameters.
using System.Collections.Generic;

namespace TelraTia.Telemetry
{
  public class TelemetryEvent
  {
    public string Name { get; set; }
    public Dictionary<string, string> Parameters { get; set; }
    public TelemetryEvent(string name, Dictionary<string, string> parameters = null) { Name = name; Parameters = parameters; }
  }
}
