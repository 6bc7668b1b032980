/// <summary>
/// A localized text drawn over shadow copies of itself. The shadow copies (ShadowComponents) are what
/// the rainbow and tinted titles recolour; the store and upsell screens built here only set its text
/// and colour, which it shows as a LocalizedText.
/// </summary>
public class MultiShadowTextOutline : LocalizedText
{
}
