using UnityEngine;

/// <summary>
/// Eases between two values by a ratio of 0 to 1, with the curves of InterpolateValue.
/// </summary>
public static class InterpolationAnimation
{
    public enum EaseInOutType
    {
        Quad
    }

    /// <summary>
    /// The value from "from" to "to" at the ratio (clamped to 0..1) along the in-out curve of the
    /// type: Quad is InterpolateValue.QuadInOut.
    /// </summary>
    public static float GetInterpolationRatio(float from, float to, float ratio, EaseInOutType type)
    {
        return InterpolateValue.QuadInOut(Mathf.Clamp01(ratio), to - from, from);
    }
}
