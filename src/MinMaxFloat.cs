using System;

/// <summary>
/// A range of numbers.
/// </summary>
[Serializable]
public class MinMaxFloat
{
  public float Min;
  public float Max;

  public MinMaxFloat(float min, float max)
  {
    Min = min;
    Max = max;
  }

  /// <summary>
  /// A random value from Min to Max, both included.
  /// </summary>
  public float GetRandomValue()
  {
    return UnityEngine.Random.Range(Min, Max);
  }
}
