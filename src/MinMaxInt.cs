using System;

/// <summary>
/// A range of whole numbers.
/// </summary>
[Serializable]
public class MinMaxInt
{
  public int Min;
  public int Max;

  public MinMaxInt()
  {
  }

  public MinMaxInt(int min, int max)
  {
    Min = min;
    Max = max;
  }
}
