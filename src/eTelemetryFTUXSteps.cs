/// <summary>
/// The FTUX steps reported to telemetry (as their asset names).
/// </summary>
public enum eTelemetryFTUXSteps
{
    FIRST_TIME_POCKET_PONY_FAINTED_FTUX
}
