/// <summary>
/// Lists the available camera locations.
/// </summary>
public enum eCameraAvailability : int
{
    /// <summary>
    /// No camera is available.
    /// </summary>
    NONE = 0,

    /// <summary>
    /// The front camera was detected to be available.
    /// </summary>
    FRONT,

    /// <summary>
    /// The back facing camera was detected to be available.
    /// </summary>
    BACK,

    /// <summary>
    /// Both the front and back facing camera are available.
    /// </summary>
    BOTH,

    /// <summary>
    /// UNSPECIFIED_LOCATION follows BOTH and so has the value 4. The earlier members are 0 through
    /// 3, and any stored numbers rely on that order.
    /// </summary>
    UNSPECIFIED_LOCATION
}
