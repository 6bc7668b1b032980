using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// An enum whose values are the public static readonly fields of the derived class; each value's
/// name is its field name. A string cast returns the one canonical instance of that name and an
/// unknown name throws InvalidCastException.
/// </summary>
[Serializable]
public abstract class TypeSafeEnum
{
    #region FIELDS

    private static readonly Dictionary<Type, Dictionary<string, TypeSafeEnum>> m_ValuesByType = new Dictionary<Type, Dictionary<string, TypeSafeEnum>>();

    private string m_Value;

    #endregion

    #region PROPERTIES

    public string Value
    {
        get
        {
            if (m_Value == null)
            {
                GetValues(GetType());
            }
            return m_Value;
        }
    }

    #endregion

    #region FUNCTIONS

    public override string ToString()
    {
        return Value;
    }

    protected static T CastedImplicitOperator<T>(string value) where T : TypeSafeEnum
    {
        TypeSafeEnum result;
        if (value == null || !GetValues(typeof(T)).TryGetValue(value, out result))
        {
            throw new InvalidCastException(string.Format("{0} has no value named '{1}'", typeof(T).Name, value));
        }
        return (T)result;
    }

    /// <summary>
    /// Names every instance held in a public static field of the type (and of its base enums) after
    /// that field, once.
    /// </summary>
    private static Dictionary<string, TypeSafeEnum> GetValues(Type type)
    {
        lock (m_ValuesByType)
        {
            Dictionary<string, TypeSafeEnum> values;
            if (!m_ValuesByType.TryGetValue(type, out values))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                values = new Dictionary<string, TypeSafeEnum>();
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
                {
                    TypeSafeEnum instance = field.FieldType.IsAssignableFrom(type) ? field.GetValue(null) as TypeSafeEnum : null;
                    if (instance != null && !values.ContainsKey(field.Name))
                    {
                        if (instance.m_Value == null)
                        {
                            instance.m_Value = field.Name;
                        }
                        values.Add(field.Name, instance);
                    }
                }
                m_ValuesByType.Add(type, values);
            }
            return values;
        }
    }

    #endregion
}
