using System;
using UnityEngine;

/// <summary>
/// Marks a string field as holding a value of the given TypeSafeEnum type (for the inspector).
/// </summary>
public class TypeSafeEnumAttribute : PropertyAttribute
{
    public TypeSafeEnumAttribute(Type enumType)
    {
    }
}
