/// <summary>
/// The ponies' ids.
/// </summary>
public class ePocketPonyId : TypeSafeEnum
{
  public static readonly ePocketPonyId NONE = new ePocketPonyId();

  public static implicit operator ePocketPonyId(string value)
  {
    return CastedImplicitOperator<ePocketPonyId>(value);
  }

  public static implicit operator string(ePocketPonyId typeSafeEnum)
  {
    return typeSafeEnum.Value;
  }
}
