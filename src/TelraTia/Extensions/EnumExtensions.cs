using System.Globalization;
using System.Linq;

namespace TelraTia.Extensions
{
  /// <summary>
  /// Enum-style names (UPPER_SNAKE_CASE) as asset names (PascalCase), and back.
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

    /// <summary>
    /// The enum (a TypeSafeEnum, by its name) an asset name stands for, as the enum's own type T or as its
    /// name (T string); the name may start with the enum's kind: for eMysteryBoxType, "UltraRare" and
    /// "MysteryBoxUltraRare" both give ULTRA_RARE. Default when none matches.
    /// </summary>
    public static T AssetNameToEnum<T, TEnum>(string assetName) where TEnum : TypeSafeEnum
    {
      string kind = typeof(TEnum).Name.TrimStart('e');
      kind = kind.EndsWith("Type") ? kind.Substring(0, kind.Length - 4) : kind;
      foreach (System.Reflection.FieldInfo field in typeof(TEnum).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
      {
        if (field.FieldType == typeof(TEnum) && (EnumToAssetName(field.Name) == assetName || kind + EnumToAssetName(field.Name) == assetName))
        {
          return typeof(T) == typeof(string) ? (T)(object)field.Name : (T)field.GetValue(null);
        }
      }
      return default(T);
    }
  }
}
