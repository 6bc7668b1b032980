/// <summary>
/// A rule a Discord mission adds to its challenge: ONE_PONY takes a single pony into it.
/// </summary>
public enum eChallengeModifier
{
    NONE,
    ONE_PONY
}
