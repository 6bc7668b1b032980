/// <summary>
/// Type-safe enum of the pony reveal state ids, with implicit conversions to and from string so its
/// values can be returned where string state ids are expected, as GetNextStateId does with
/// DUPLICATE_PONY.
/// </summary>
public class ePonyRevealStateId : TypeSafeEnum
{
    // ---------------------------------------------------
    // Public Members
    // ---------------------------------------------------

    public static readonly ePonyRevealStateId DISPLAY_REWARD = new ePonyRevealStateId();

    public static readonly ePonyRevealStateId DUPLICATE_PONY = new ePonyRevealStateId();

    // ---------------------------------------------------
    // Structors
    // ---------------------------------------------------

    public static implicit operator ePonyRevealStateId(string value) { return CastedImplicitOperator<ePonyRevealStateId>(value); }

    public static implicit operator string(ePonyRevealStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
