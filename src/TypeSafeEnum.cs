using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// An enum of canonical instances: each is a static readonly field of its class, and its Value is the
/// field's name. A string casts to the one instance of that name; an unknown name throws
/// InvalidCastException.
/// </summary>
public abstract class TypeSafeEnum
{
  private static readonly Dictionary<Type, Dictionary<string, TypeSafeEnum>> s_ByName = new Dictionary<Type, Dictionary<string, TypeSafeEnum>>();

  private string m_Value;

  /// <summary>
  /// The name of the field that holds this instance (read when first asked, so it works from the
  /// class's own static initialisers).
  /// </summary>
  public string Value
  {
    get
    {
      if (m_Value == null)
      {
        foreach (KeyValuePair<string, TypeSafeEnum> pair in Instances(GetType()))
        {
          if (ReferenceEquals(pair.Value, this))
          {
            m_Value = pair.Key;
          }
        }
      }
      return m_Value;
    }
  }

  public override string ToString()
  {
    return Value;
  }

  protected static T CastedImplicitOperator<T>(string value) where T : TypeSafeEnum
  {
    TypeSafeEnum instance;
    if (value == null || !Instances(typeof(T)).TryGetValue(value, out instance))
    {
      throw new InvalidCastException("'" + value + "' is not a " + typeof(T).Name);
    }
    return (T)instance;
  }

  /// <summary>
  /// The instances of a type by name; built once the type's fields are all set.
  /// </summary>
  private static Dictionary<string, TypeSafeEnum> Instances(Type type)
  {
    Dictionary<string, TypeSafeEnum> instances;
    if (!s_ByName.TryGetValue(type, out instances))
    {
      instances = new Dictionary<string, TypeSafeEnum>();
      bool complete = true;
      foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
      {
        if (field.IsInitOnly && type.IsAssignableFrom(field.FieldType))
        {
          TypeSafeEnum instance = field.GetValue(null) as TypeSafeEnum;
          if (instance == null)
          {
            complete = false;
          }
          else
          {
            instances[field.Name] = instance;
          }
        }
      }
      if (complete)
      {
        s_ByName[type] = instances;
      }
    }
    return instances;
  }
}
