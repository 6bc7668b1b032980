/*
 * Unity property attribute, allowed on fields, properties, classes and structs, that records a
 * source field name and a hide flag. The one-argument constructor sets the flag to true.
 */
using System;
using UnityEngine;

[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true )]
public class ConditionalShow : PropertyAttribute
{
    public string m_ConditionalSourceField = string.Empty;

    public bool m_HideInInspector = true;

    public ConditionalShow( string conditionSourceField )
    {
        m_ConditionalSourceField = conditionSourceField;
        m_HideInInspector = true;
    }

    public ConditionalShow( string conditionSourceField, bool hideInInspector )
    {
        m_ConditionalSourceField = conditionSourceField;
        m_HideInInspector = hideInInspector;
    }
}
