/*
 * A TypeSafeEnum whose only declared value, THEMED_EVENT, is also the one entry in ALL; a string
 * converts to it through CastedImplicitOperator and it converts back to its Value.
 */
using System.Collections.Generic;

/// <summary>
/// The kinds of timed events.
/// </summary>
public class eTimedEvent : TypeSafeEnum
{
    public static readonly eTimedEvent THEMED_EVENT = new eTimedEvent();

    public static readonly List<eTimedEvent> ALL = new List<eTimedEvent>
    {
        THEMED_EVENT
    };

    public static implicit operator eTimedEvent(string value)
    {
        return CastedImplicitOperator<eTimedEvent>(value);
    }

    public static implicit operator string(eTimedEvent typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
