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
}
