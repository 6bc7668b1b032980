using System.Collections.Generic;

/// <summary>
/// The items that missions give.
/// </summary>
public class eQuestItem : TypeSafeEnum
{
    public static readonly eQuestItem NONE = new eQuestItem();

    /// <summary> The game's files name no item (missions name theirs in their data); this one lets a mission give one. </summary>
    public static readonly eQuestItem APPLE_BASKET = new eQuestItem();

    /// <summary> Every quest item, NONE left out. </summary>
    public static readonly List<eQuestItem> ALL = new List<eQuestItem>();

    public static implicit operator eQuestItem(string value)
    {
        return CastedImplicitOperator<eQuestItem>(value);
    }

    public static implicit operator string(eQuestItem typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
