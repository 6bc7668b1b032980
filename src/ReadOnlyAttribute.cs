using UnityEngine;

/// <summary>
/// Marks a serialized field the inspector shows but does not let be edited.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
