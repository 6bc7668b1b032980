/// <summary>
/// How a ripple hint is laid out, as callers hand it to HintManager.PlayRippleHint in the place of
/// its repetitions.
/// </summary>
public static class RippleHintDefinition
{
    /// <summary>
    /// Where the ripple stands on its position; a ripple so placed plays until it is stopped (0
    /// repetitions).
    /// </summary>
    public static class eHintAnchor
    {
        public const int MiddleCenter = 0;
    }
}
