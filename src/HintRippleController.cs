/// <summary>
/// The ripple hint's display, as callers hand it to HintManager.PlayRippleHint in the place of its
/// repetitions.
/// </summary>
public static class HintRippleController
{
    /// <summary>
    /// The layer the ripple shows on; a ripple so shown plays until it is stopped (0 repetitions).
    /// </summary>
    public static class RippleLayers
    {
        public const int GUI_ABOVE = 0;
    }
}
