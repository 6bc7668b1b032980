using System;
using System.Reflection;

/// <summary>
/// A string-valued enum: each value is a public static readonly field of the derived class, and
/// its Value is the field's name. Instances are equal and hash by Value; a cast from a string
/// gives the one instance held by the field of that name, and an unknown name throws
/// InvalidCastException.
/// </summary>
[Serializable]
public abstract class TypeSafeEnum
{
    private string m_Value;

    /// <summary>
    /// The name of the static field holding this instance, found on first use (so it also works
    /// while the derived class is still initializing its later fields).
    /// </summary>
    public string Value
    {
        get
        {
            if (m_Value == null)
            {
                foreach (FieldInfo staticField in GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (ReferenceEquals(staticField.GetValue(null), this))
                    {
                        m_Value = staticField.Name;
                        break;
                    }
                }
            }
            return m_Value;
        }
    }

    protected static T CastedImplicitOperator<T>(string value) where T : TypeSafeEnum
    {
        FieldInfo field = value == null ? null : typeof(T).GetField(value, BindingFlags.Public | BindingFlags.Static);
        T result = field != null ? field.GetValue(null) as T : null;
        if (result == null)
        {
            throw new InvalidCastException(string.Format("\"{0}\" is not a {1}", value, typeof(T).Name));
        }
        return result;
    }

    public override string ToString()
    {
        return Value;
    }

    public override bool Equals(object obj)
    {
        TypeSafeEnum other = obj as TypeSafeEnum;
        return other != null && other.GetType() == GetType() && other.Value == Value;
    }

    public override int GetHashCode()
    {
        return Value == null ? 0 : Value.GetHashCode();
    }
}
