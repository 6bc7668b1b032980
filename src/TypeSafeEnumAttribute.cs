using System;
using UnityEngine;

/// <summary>
/// Marks a string field as holding a value of the given TypeSafeEnum type, so an inspector can offer
/// that enum's names.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class TypeSafeEnumAttribute : PropertyAttribute
{
    public Type EnumType { get; private set; }

    public TypeSafeEnumAttribute(Type enumType)
    {
        EnumType = enumType;
    }
}
