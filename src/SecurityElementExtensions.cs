using System;
using System.Collections;
using System.Globalization;
using System.Security;

/// <summary>
/// Flow XML helpers on SecurityElement.
/// </summary>
public static class SecurityElementExtensions
{
  /// <summary>
  /// The direct children with the tag, in file order (an empty list when there are none).
  /// </summary>
  public static ArrayList GetElementsByTagName(this SecurityElement element, string tag)
  {
    ArrayList found = new ArrayList();

    if (element.Children != null)
    {
      foreach (SecurityElement child in element.Children)
      {
        if (child.Tag == tag)
        {
          found.Add(child);
        }
      }
    }

    return found;
  }

  /// <summary>
  /// The parameter's text as its type attribute says: string, bool, float or int (null for another type).
  /// </summary>
  public static object ParameterValue(this SecurityElement parameter)
  {
    switch (parameter.Attribute("type"))
    {
      case "string": return parameter.Text ?? string.Empty;
      case "bool": return Boolean.Parse(parameter.Text);
      case "float": return float.Parse(parameter.Text, CultureInfo.InvariantCulture);
      case "int": return Int32.Parse(parameter.Text, CultureInfo.InvariantCulture);
      default: return null;
    }
  }
}
