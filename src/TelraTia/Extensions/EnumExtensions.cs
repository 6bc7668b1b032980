using System.Globalization;
using System.Linq;

namespace TelraTia.Extensions
{
  /// <summary>
  /// Enum-style names (UPPER_SNAKE_CASE) as asset names (PascalCase).
  /// </summary>
  public static class EnumExtensions
  {
    /// <summary>
    /// "INSUFFICIENT_BITS" gives "InsufficientBits".
    /// </summary>
    public static string EnumToAssetName(this string enumName)
    {
      TextInfo text = CultureInfo.InvariantCulture.TextInfo;
      return string.Concat(enumName.Split('_').Select(word => text.ToTitleCase(word.ToLowerInvariant())));
    }
  }
}
