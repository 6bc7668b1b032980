/// <summary>
///     Indicates the allowed ad orientation.
/// </summary>
public enum VungleAdOrientation
{
    AutoRotate = 0,
    /// <summary>
    /// MatchVideo takes the next value after AutoRotate, which is 1.
    /// </summary>
    MatchVideo
}
