// Stand-ins for the UnityEngine attributes the game's files use (Unity engine): markers for the editor and
// the serializer; RequireComponent is acted on by AddComponent.
using System;

namespace UnityEngine
{
  [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
  [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
  public abstract class PropertyAttribute : Attribute { }
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
  public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
  /// <summary>
  /// Both constructors drop the height; Unity's SpaceAttribute keeps it in a height field, 8 when
  /// none is given.
  /// </summary>
  public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
  public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
  /// <summary>
  /// The line count is dropped; Unity's MultilineAttribute keeps it in a lines field, 3 by default.
  /// </summary>
  public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
  /// <summary>
  /// The item name is dropped, while Unity's ContextMenu keeps it as menuItem.
  /// </summary>
  public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
  public sealed class ExecuteInEditMode : Attribute { }
  public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
  public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
  public sealed class DisallowMultipleComponent : Attribute { }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute
  {
    public readonly Type m_Type0, m_Type1, m_Type2;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
  }

  public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
  {
    public RuntimeInitializeOnLoadMethodAttribute() { }
    public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    public RuntimeInitializeLoadType loadType { get; }
  }
}

namespace UnityEngine.Scripting
{
  public sealed class PreserveAttribute : Attribute { }
}
