// Stand-in for the EllaRix SDK's TelemetryContext (outside code): a named segment of play.
namespace TelraTia.Telemetry
{
  public class TelemetryContext
  {
    public string Name { get; set; }
    public TelemetryContext(string name) { Name = name; }
  }
}
