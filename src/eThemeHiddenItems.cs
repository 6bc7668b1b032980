/*
 * A TypeSafeEnum with no declared values: a string converts to it implicitly through the base
 * class's CastedImplicitOperator, and it converts back to its Value string.
 */
using System.Collections.Generic;

/// <summary>
/// The hidden items of themed events.
/// </summary>
public class eThemeHiddenItems : TypeSafeEnum
{

    public static readonly List<eThemeHiddenItems> ALL = new List<eThemeHiddenItems>();

    public static implicit operator eThemeHiddenItems(string value)
    {
        return CastedImplicitOperator<eThemeHiddenItems>(value);
    }

    public static implicit operator string(eThemeHiddenItems typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
