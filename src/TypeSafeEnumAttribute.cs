using System;
using UnityEngine;

/// <summary>
/// Shows a string field in the editor as a choice among a TypeSafeEnum's values.
/// </summary>
public class TypeSafeEnumAttribute : PropertyAttribute
{
  public readonly Type EnumType;

  public TypeSafeEnumAttribute(Type enumType)
  {
    EnumType = enumType;
  }
}
