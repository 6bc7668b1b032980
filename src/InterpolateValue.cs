/*
 * Tweens one float from a start value to a target, or out to an apex and back for the plateau
 * eases, over a set duration or at a set speed. A Start call stores the start value, the target
 * and a modifier, works out the duration and resets the elapsed time to 0. Each GetValue or
 * GetDeltaValue call then advances the clock by the frame time, turns elapsed time over duration
 * into a ratio, and passes it with the modifier and start value to the ease function for the
 * current EaseType. An elapsed time of -1 means idle; an idle instance reports the start value for
 * plateau eases and the target for all others. The Modify calls and SetCurrentInterpolationValue
 * only act for eases that have an inverse, which turns a value back into a ratio.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class InterpolateValue
{
    public enum EaseType
    {
        Linear,
        QuadIn,
        QuadOut,
        QuadInOut,
        CubeIn,
        CubeOut,
        CubeInOut,
        CircIn,
        CircOut,
        CircInOut,
        ExpoIn,
        ExpoOut,
        ExpoInOut,
        QuadPlateau,
        CubePlateau,
        ExpoPlateau,
        RubberBand,
        SinIn,
        SinOut,
        SinInOut
    }

    /// <summary>
    /// Pi over two, so that SinIn and SinOut cover a quarter cosine or sine cycle as the ratio goes
    /// from 0 to 1.
    /// </summary>
    private const float HALF_PI = 1.57079637f;

    /// <summary>
    /// The sixteen eases that run from start to target, grouped by family; the plateau eases and
    /// RubberBand are left out.
    /// </summary>
    public static readonly EaseType[] DEFAULT_EASE_TYPES = new EaseType[]
    {
        EaseType.Linear,
        EaseType.SinIn,
        EaseType.SinOut,
        EaseType.SinInOut,
        EaseType.QuadIn,
        EaseType.QuadOut,
        EaseType.QuadInOut,
        EaseType.CubeIn,
        EaseType.CubeOut,
        EaseType.CubeInOut,
        EaseType.CircIn,
        EaseType.CircOut,
        EaseType.CircInOut,
        EaseType.ExpoIn,
        EaseType.ExpoOut,
        EaseType.ExpoInOut
    };

    /// <summary>
    /// Eases that return to where they began. For these the modifier holds the apex value itself
    /// rather than a difference, and the idle value is the start value.
    /// </summary>
    private static readonly List<EaseType> ALL_PLATEAU_EASE_TYPES = new List<EaseType>()
    {
        EaseType.QuadPlateau,
        EaseType.CubePlateau,
        EaseType.ExpoPlateau,
        EaseType.RubberBand
    };


    /// <summary>
    /// Maps every EaseType member to its forward function of (ratio, modifier, startValue).
    /// GetValueWrapper uses it for both duration and speed modes.
    /// </summary>
    private static readonly Dictionary<EaseType, Func<float, float, float, float>> SPEED_INTERPOLATION_FUNCTIONS = new Dictionary<EaseType, Func<float, float, float, float>>()
    {
        { EaseType.Linear, Linear },
        { EaseType.SinIn, SinIn },
        { EaseType.SinOut, SinOut },
        { EaseType.SinInOut, SinInOut },
        { EaseType.QuadIn, QuadIn },
        { EaseType.QuadOut, QuadOut },
        { EaseType.QuadInOut, QuadInOut },
        { EaseType.CubeIn, CubeIn },
        { EaseType.CubeOut, CubeOut },
        { EaseType.CubeInOut, CubeInOut },
        { EaseType.CircIn, CircIn },
        { EaseType.CircOut, CircOut },
        { EaseType.CircInOut, CircInOut },
        { EaseType.ExpoIn, ExpoIn },
        { EaseType.ExpoOut, ExpoOut },
        { EaseType.ExpoInOut, ExpoInOut },
        { EaseType.QuadPlateau, QuadPlateau },
        { EaseType.CubePlateau, CubePlateau },
        { EaseType.ExpoPlateau, ExpoPlateau },
        { EaseType.RubberBand, RubberBand }
    };

    /// <summary>
    /// Only Linear and QuadIn can map a value back to a ratio. The Modify calls and
    /// SetCurrentInterpolationValue return early for any other ease.
    /// </summary>
    private static readonly Dictionary<EaseType, Func<float, float, float, float>> INVERSE_INTERPOLATION_FUNCTIONS = new Dictionary<EaseType, Func<float, float, float, float>>()
    {
        { EaseType.Linear, InverseLinear },
        { EaseType.QuadIn, InverseQuadIn }
    };


    /// <summary>
    /// Elapsed scaled time. It starts at -1, which marks the instance as idle, so a new instance
    /// interpolates nothing.
    /// </summary>
    private float m_CurrentEaseTime = -1;
    /// <summary>
    /// Stays Linear, the first member, until a Start call passes an ease. Later Start calls that
    /// pass null keep the last ease.
    /// </summary>
    private EaseType m_EaseType;
    /// <summary>
    /// Multiplies Time.deltaTime each step: 0 freezes the interpolation and 2 runs it twice as
    /// fast.
    /// </summary>
    private float m_TimeScale = 1;
    private float m_InterpolationDuration;
    /// <summary>
    /// For normal eases this is the target minus the start, the total change; for plateau eases it
    /// is the apex.
    /// </summary>
    private float m_ValueModifier = 1;
    private float m_StartValue;
    private float m_TargetValue;


    /// <summary>
    /// The last two values that GetValue returned; GetDeltaValue subtracts them.
    /// </summary>
    private float m_CurrValue;
    private float m_PrevValue;


    public float TimeScale
    {
        get { return m_TimeScale; }
        set { m_TimeScale = value; }
    }

    public float StartValue
    {
        get { return m_StartValue; }
    }

    public float TargetValue
    {
        get { return m_TargetValue; }
    }

    public bool IsInterpolating
    {
        get { return m_CurrentEaseTime != -1; }
    }

    public float CurrentRatio
    {
        // When idle, -1 over a positive duration clamps to 0.
        get { return Mathf.Clamp01(m_CurrentEaseTime / m_InterpolationDuration); }
    }


    /// <summary>
    /// Plateau eases are handed to StartPlateauDurationInterpolation, with targetValue used as the
    /// apex. For example, start 10, target 30 and duration 2 give a modifier of 20.
    /// </summary>
    public void StartDurationInterpolation(float startValue, float targetValue, float duration, EaseType? easeType = null)
    {
        if (easeType != null)
        {
            if (ALL_PLATEAU_EASE_TYPES.Contains((EaseType)easeType))
            {
                StartPlateauDurationInterpolation(startValue, targetValue, duration, (EaseType)easeType);
                return;
            }

            m_EaseType = (EaseType)easeType;
        }

        m_StartValue = startValue;
        m_TargetValue = targetValue;
        m_InterpolationDuration = duration;
        m_ValueModifier = m_TargetValue - m_StartValue;
        // A zero or negative duration leaves the instance idle, so the next GetValue returns the
        // target at once and never divides by zero.
        m_CurrentEaseTime = m_InterpolationDuration <= 0 ? -1 : 0;
        m_CurrValue = m_PrevValue = m_StartValue;
    }

    /// <summary>
    /// For example, going from 0 to 50 at speed 25 gives a duration of 2 seconds.
    /// </summary>
    public void StartSpeedInterpolation(float startValue, float targetValue, float speed, EaseType? easeType = null)
    {
        if (easeType != null)
        {
            if (ALL_PLATEAU_EASE_TYPES.Contains((EaseType)easeType))
            {
                StartPlateauSpeedInterpolation(startValue, targetValue, speed, (EaseType)easeType);
                return;
            }

            m_EaseType = (EaseType)easeType;
        }

        m_StartValue = startValue;
        m_TargetValue = targetValue;
        m_ValueModifier = m_TargetValue - m_StartValue;
        // A speed of 0 gives duration 0, and a negative speed gives a negative duration; either
        // way the instance goes idle and the value jumps to the target.
        m_InterpolationDuration = speed == 0 ? 0 : (Mathf.Abs(m_ValueModifier) / speed);
        m_CurrentEaseTime = m_InterpolationDuration <= 0 ? -1 : 0;
        m_CurrValue = m_PrevValue = m_StartValue;
    }

    /// <summary>
    /// Runs from start to apex and back within the duration. Non-plateau eases go to
    /// StartDurationInterpolation with the apex treated as the target; each method sends the other
    /// only the eases it does not handle, so they cannot loop.
    /// </summary>
    public void StartPlateauDurationInterpolation(float startValue, float apex, float duration, EaseType easeType = EaseType.QuadPlateau)
    {
        if (ALL_PLATEAU_EASE_TYPES.Contains(easeType) == false)
        {
            StartDurationInterpolation(startValue, apex, duration, easeType);
            return;
        }

        m_EaseType = easeType;
        m_StartValue = startValue;
        // The target equals the start, because a plateau ends where it began.
        m_TargetValue = startValue;
        m_InterpolationDuration = duration;
        m_ValueModifier = apex;
        m_CurrentEaseTime = m_InterpolationDuration <= 0 ? -1 : 0;
    }

    /// <summary>
    /// The path goes out and back, so the distance is doubled: start 0, apex 5 and speed 10 give 10
    /// / 10 = 1 second.
    /// </summary>
    public void StartPlateauSpeedInterpolation(float startValue, float apex, float speed, EaseType easeType = EaseType.QuadPlateau)
    {
        if (ALL_PLATEAU_EASE_TYPES.Contains(easeType) == false)
        {
            StartSpeedInterpolation(startValue, apex, speed, easeType);
            return;
        }

        m_EaseType = easeType;
        m_StartValue = startValue;
        m_TargetValue = startValue;
        m_ValueModifier = apex;
        m_InterpolationDuration = speed == 0 ? 0 : Mathf.Abs((apex - startValue) * 2) / speed;
        m_CurrentEaseTime = m_InterpolationDuration <= 0 ? -1 : 0;
    }

    /// <summary>
    /// Changes the target mid-flight without a jump. It samples the current value on the old curve,
    /// updates the target, modifier and duration, then inverts that value on the new curve to find
    /// the matching ratio. For example, Linear from 0 to 10 at ratio 0.5 sits at 5; a new target of
    /// 20 with duration 4 gives ratio 0.25, so elapsed time becomes 1.
    /// </summary>
    public void ModifyDurationInterpolation(float newTargetValue, float duration)
    {
        if (INVERSE_INTERPOLATION_FUNCTIONS.ContainsKey(m_EaseType) == false)
            return;

        float currValue = GetValue(m_EaseType, CurrentRatio, m_ValueModifier, m_StartValue);

        if (ALL_PLATEAU_EASE_TYPES.Contains(m_EaseType))
            m_ValueModifier = newTargetValue;
        else
        {
            m_TargetValue = newTargetValue;
            m_ValueModifier = m_TargetValue - m_StartValue;
        }

        m_InterpolationDuration = duration;
        
        // Elapsed time is rewritten only while running, so an idle instance keeps its new target
        // but stays idle.
        if (IsInterpolating)
            m_CurrentEaseTime = m_InterpolationDuration <= 0 ? -1 : GetRatio(m_EaseType, currValue, m_ValueModifier, m_StartValue) * m_InterpolationDuration;
    }

    /// <summary>
    /// Same as ModifyDurationInterpolation, except the duration is recomputed from the new distance
    /// and speed; the plateau branch doubles the distance as StartPlateauSpeedInterpolation does.
    /// </summary>
    public void ModifySpeedInterpolation(float newTargetValue, float speed)
    {
        if (INVERSE_INTERPOLATION_FUNCTIONS.ContainsKey(m_EaseType) == false)
            return;

        float currValue = GetValue(m_EaseType, CurrentRatio, m_ValueModifier, m_StartValue);

        if (ALL_PLATEAU_EASE_TYPES.Contains(m_EaseType))
        {
            m_ValueModifier = newTargetValue;
            m_InterpolationDuration = speed == 0 ? 0 : Mathf.Abs((newTargetValue - m_StartValue) * 2) / speed;
        }
        else
        {
            m_TargetValue = newTargetValue;
            m_ValueModifier = m_TargetValue - m_StartValue;
            m_InterpolationDuration = speed == 0 ? 0 : Mathf.Abs(m_ValueModifier) / speed;
        }
        
        if (IsInterpolating)
            m_CurrentEaseTime = m_InterpolationDuration == 0 ? -1 : GetRatio(m_EaseType, currValue, m_ValueModifier, m_StartValue) * m_InterpolationDuration;
    }

    /// <summary>
    /// Moves the clock to the point where the curve gives currentValue. It does not check
    /// IsInterpolating, so it can also restart an idle instance. For example, QuadIn with start 0
    /// and modifier 100 asked for 25 gives ratio 0.5, which is half the duration.
    /// </summary>
    public void SetCurrentInterpolationValue(float currentValue)
    {
        if (INVERSE_INTERPOLATION_FUNCTIONS.ContainsKey(m_EaseType) == false)
            return;

        float ratio = GetRatio(m_EaseType, currentValue, m_ValueModifier, m_StartValue);
        // A NaN ratio, such as QuadIn asked for a value below the start (the square root of a
        // negative), becomes 0. Other ratios are clamped to 0..1.
        m_CurrentEaseTime = (float.IsNaN(ratio) ? 0 : Mathf.Clamp01(ratio)) * m_InterpolationDuration;
    }

    /// <summary>
    /// The next read returns the default value, the target or the plateau start, not the value
    /// reached when stopped.
    /// </summary>
    public void StopInterpolation()
    {
        m_CurrentEaseTime = -1;
    }

    /// <summary>
    /// Restarts from ratio 0 only while running; a finished instance stays idle.
    /// </summary>
    public void Reset()
    {
        if (IsInterpolating)
            m_CurrentEaseTime = 0;
    }


    /// <summary>
    /// GetValue moves the old current value into m_PrevValue, so this gives the change since the
    /// previous read. It also advances the clock, so calling both GetValue and GetDeltaValue in one
    /// frame steps twice.
    /// </summary>
    public float GetDeltaValue()
    {
        return GetValue() - m_PrevValue;
    }

    /// <summary>
    /// Each call advances time by Time.deltaTime times TimeScale.
    /// </summary>
    public float GetValue()
    {
        m_PrevValue = m_CurrValue;
        m_CurrValue = GetValueWrapper();

        return m_CurrValue;
    }

    /// <summary>
    /// Evaluates any ease at a given ratio without touching instance state; an unmapped type
    /// returns startValue.
    /// </summary>
    public static float GetValue(EaseType easeType, float ratio, float modifier, float startValue = 0)
    {
        if (SPEED_INTERPOLATION_FUNCTIONS.ContainsKey(easeType))
            return SPEED_INTERPOLATION_FUNCTIONS[easeType](ratio, modifier, startValue);

        return startValue;
    }

    /// <summary>
    /// Returns 0 for eases with no inverse.
    /// </summary>
    private static float GetRatio(EaseType easeType, float value, float modifier, float startValue = 0)
    {
        if (INVERSE_INTERPOLATION_FUNCTIONS.ContainsKey(easeType))
            return INVERSE_INTERPOLATION_FUNCTIONS[easeType](value, modifier, startValue);

        return 0;
    }


    /// <summary>
    /// For example, ratio 0.25, modifier 20 and start 10 give 15.
    /// </summary>
    public static float Linear(float ratio, float modifier, float startValue = 0)
    {
        return modifier * ratio + startValue;
    }

    private static float InverseLinear(float value, float modifier, float startValue)
    {
        return (value - startValue) / modifier;
    }


    public static float SinIn(float ratio, float modifier, float startValue = 0)
    {
        // Ratio 0 gives the start value; ratio 1 gives start plus modifier, since the cosine of a
        // quarter turn is 0.
        return -modifier * Mathf.Cos(ratio * HALF_PI) + modifier + startValue;
    }

    public static float SinOut(float ratio, float modifier, float startValue = 0)
    {
        return modifier * Mathf.Sin(ratio * HALF_PI) + startValue;
    }

    public static float SinInOut(float ratio, float modifier, float startValue = 0)
    {
        // A half cosine cycle: ratio 0.5 gives start plus half the modifier.
        return -0.5f * modifier * (Mathf.Cos(ratio * Mathf.PI) - 1) + startValue;
    }


    public static float QuadIn(float ratio, float modifier, float startValue = 0)
    {
        return modifier * Mathf.Pow(ratio, 2) + startValue;
    }

    private static float InverseQuadIn(float value, float modifier, float startValue)
    {
        // For example, value 25, start 0 and modifier 100 give the square root of 0.25, which is
        // 0.5.
        return Mathf.Pow((value - startValue) / modifier, 0.5f);
    }

    public static float QuadOut(float ratio, float modifier, float startValue = 0)
    {
        // Equals modifier times (2r − r²): ratio 0.5 already covers 0.75 of the change.
        return -modifier * (ratio * (ratio - 2)) + startValue;
    }

    public static float QuadInOut(float ratio, float modifier, float startValue = 0)
    {
        // The doubled ratio lets each half use the full curve with half the modifier; at ratio 1
        // the second branch gives -0.5m(-1 - 1) = m.
        ratio *= 2;


        if (ratio < 1)
            return 0.5f * modifier * Mathf.Pow(ratio, 2) + startValue;

        return -0.5f * modifier * ((ratio - 1) * (ratio - 3) - 1) + startValue;
    }

    public static float QuadPlateau(float ratio, float modifier, float startValue = 0)
    {
        // A parabola through the start at ratio 0 and 1 and the apex at ratio 0.5. With start 0
        // and apex 10, ratio 0.25 gives -10 × 0.25 + 10 = 7.5.
        return (startValue - modifier) * Mathf.Pow(2 * ratio - 1, 2) + modifier;
    }


    public static float CubeIn(float ratio, float modifier, float startValue = 0)
    {
        return modifier * Mathf.Pow(ratio, 3) + startValue;
    }

    public static float CubeOut(float ratio, float modifier, float startValue = 0)
    {
        return modifier * (Mathf.Pow(ratio - 1, 3) + 1) + startValue;
    }

    public static float CubeInOut(float ratio, float modifier, float startValue = 0)
    {
        ratio *= 2;

        if (ratio < 1)
            return 0.5f * modifier * Mathf.Pow(ratio, 3) + startValue;

        return 0.5f * modifier * (Mathf.Pow(ratio - 2, 3) + 2) + startValue;
    }

    public static float CubePlateau(float ratio, float modifier, float startValue = 0)
    {
        // Folds both halves onto -1..0, so the curve is symmetric about 0.5. Ratio 0.25 becomes
        // -0.5, which gives 0.875 of the way to the apex.
        if (ratio < 0.5f)
            ratio = 2 * ratio - 1;
        else
            ratio = -2 * ratio + 1;

        return (modifier - startValue)* (Mathf.Pow(ratio, 3) + 1) + startValue;
    }


    public static float CircIn(float ratio, float modifier, float startValue = 0)
    {
        // The ratio must stay within 0..1, or the square root gets a negative argument and returns
        // NaN.
        return -modifier * (Mathf.Sqrt(1 - Mathf.Pow(ratio, 2)) - 1) + startValue;
    }

    public static float CircOut(float ratio, float modifier, float startValue = 0)
    {
        return modifier * Mathf.Sqrt(1 - Mathf.Pow(ratio - 1, 2)) + startValue;
    }

    public static float CircInOut(float ratio, float modifier, float startValue = 0)
    {
        ratio *= 2;

        if (ratio < 1)
            return -0.5f * modifier * (Mathf.Sqrt(1 - Mathf.Pow(ratio, 2)) - 1) + startValue;

        return 0.5f * modifier * (Mathf.Sqrt(1 - Mathf.Pow(ratio - 2, 2)) + 1) + startValue;
    }


    public static float ExpoIn(float ratio, float modifier, float startValue = 0)
    {
        // Ratio 0 gives start plus modifier / 1024, not exactly the start value; ratio 1 gives
        // start plus modifier.
        return modifier * Mathf.Pow(ExpoBase, ratio - 1) + startValue;
    }

    public static float ExpoOut(float ratio, float modifier, float startValue = 0)
    {
        // Ratio 1 reaches only 1023/1024 of the change. GetValueWrapper returns the target itself
        // once time runs out.
        return modifier * (- Mathf.Pow(ExpoBase, -ratio) + 1) + startValue;
    }

    public static float ExpoInOut(float ratio, float modifier, float startValue = 0)
    {
        ratio *= 2;

        if (ratio < 1)
            return 0.5f * modifier * Mathf.Pow(ExpoBase, ratio - 1) + startValue;

        return 0.5f * modifier * (-Mathf.Pow(ExpoBase, 1 - ratio) + 2) + startValue;
    }

    public static float ExpoPlateau(float ratio, float modifier, float startValue = 0)
    {
        if (ratio < 0.5f)
            ratio = -1 * ratio;
        else
            ratio = (ratio - 1);

        // At ratio 0.5 the value reaches 1023/1024 of the way to the apex rather than the apex
        // itself.
        return (modifier - startValue) * (-Mathf.Pow(ExpoBase, 2 * ratio) + 1) + startValue;
    }

    public static float RubberBand(float ratio, float modifier, float startValue = 0)
    {
        // Scans the segments from the last down and takes the first whose start key is below the
        // ratio. Ratio 0 matches none and goes straight to QuadPlateau, which gives the start
        // value.
        for (int i = RUBBER_BAND_THRESHOLDS.Count - 2; i >= 0; i--)
        {
            if (ratio > RUBBER_BAND_THRESHOLDS[i].Key)
            {
                // Rescales the ratio to 0..1 within the segment and scales the apex by that
                // segment's weight. For example, ratio 0.75 becomes 0.1 / 0.21 ≈ 0.48 with half
                // the modifier.
                ratio = (ratio - RUBBER_BAND_THRESHOLDS[i].Key) / (RUBBER_BAND_THRESHOLDS[i + 1].Key - RUBBER_BAND_THRESHOLDS[i].Key);
                modifier *= RUBBER_BAND_THRESHOLDS[i].Value;
                break;
            }
        }

        return QuadPlateau(ratio, modifier, startValue);
    }


    private float GetValueWrapper()
    {
        if (IsInterpolating == false)
            return GetDefaultValue();

        // Time advances before the end check, so an instance that reaches or passes the duration
        // returns its exact default value rather than an overshoot.
        m_CurrentEaseTime += Time.deltaTime * m_TimeScale;
        if (m_CurrentEaseTime >= m_InterpolationDuration)
        {
            m_CurrentEaseTime = -1;
            return GetDefaultValue();
        }

        var ratio = m_CurrentEaseTime / m_InterpolationDuration;

        if (SPEED_INTERPOLATION_FUNCTIONS.ContainsKey(m_EaseType))
            return SPEED_INTERPOLATION_FUNCTIONS[m_EaseType](ratio, m_ValueModifier, m_StartValue);

        return m_TargetValue;
    }

    private float GetDefaultValue()
    {
        if (ALL_PLATEAU_EASE_TYPES.Contains(m_EaseType))
            return m_StartValue;

        return m_TargetValue;
    }




    /// <summary>
    /// The base 2^10 = 1024 is computed once on first use and cached; 0 means not yet computed.
    /// </summary>
    private static float m_ExpoBase = 0;
    private static float ExpoBase
    {
        get
        {
            if (m_ExpoBase == 0)
                m_ExpoBase = Mathf.Pow(2, 10);

            return m_ExpoBase;
        }
    }


    /// <summary>
    /// Each pair holds a segment's starting ratio and its apex weight; the keys must ascend for the
    /// scan in RubberBand. The final pair only closes the last segment, and its weight is never
    /// applied.
    /// </summary>
    private static readonly List<KeyValuePair<float, float>> RUBBER_BAND_THRESHOLDS = new List<KeyValuePair<float, float>>()
    {
        new KeyValuePair<float, float>(0, 1),
        new KeyValuePair<float, float>(0.65f, 0.5f),
        new KeyValuePair<float, float>(0.86f, 0.2f),
        new KeyValuePair<float, float>(1, 0)
    };
}
