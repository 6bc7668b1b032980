using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What a scene would have wired: serialized fields set by name, and frames run until a condition holds.
/// </summary>
public static class Wiring
{
  const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

  public static T Set<T>(this T target, string field, object value)
  {
    for (Type t = target.GetType(); t != null; t = t.BaseType)
    {
      FieldInfo f = t.GetField(field, FIELDS | BindingFlags.DeclaredOnly);
      if (f != null) { f.SetValue(target, value); return target; }
    }
    throw new MissingFieldException(target.GetType().Name, field);
  }

  public static object Get(this object target, string field)
  {
    for (Type t = target.GetType(); t != null; t = t.BaseType)
    {
      FieldInfo f = t.GetField(field, FIELDS | BindingFlags.DeclaredOnly);
      if (f != null) return f.GetValue(target);
    }
    throw new MissingFieldException(target.GetType().Name, field);
  }

  /// <summary>An instance of a (possibly private) nested serializable type, with its fields set.</summary>
  public static object Make(Type owner, string nestedType, params object[] fieldValues)
  {
    Type type = owner.GetNestedType(nestedType, BindingFlags.NonPublic | BindingFlags.Public);
    object item = type.GetConstructor(FIELDS, null, Type.EmptyTypes, null) != null || type.IsValueType
      ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
    for (int i = 0; i < fieldValues.Length; i += 2) item.Set((string)fieldValues[i], fieldValues[i + 1]);
    return item;
  }

  public static void AddTo(this object target, string listField, object item) { ((IList)target.Get(listField)).Add(item); }

  /// <summary>Runs frames until the condition holds (at most the given number).</summary>
  public static bool RunUntil(Func<bool> condition, int maxFrames = 300)
  {
    for (int i = 0; i < maxFrames && !condition(); i++) EngineLoop.RunFrame();
    return condition();
  }

  /// <summary>A finger on the screen point of an object, as the camera that shows it sees it: it begins in one frame and ends in the next.</summary>
  public static void Tap(Component shown) { Tap(ScreenPoint(shown)); }

  /// <summary>The screen point of an object, as the camera that shows it sees it now.</summary>
  public static Vector2 ScreenPoint(Component shown) { return UIButton.ShowingCamera(shown).WorldToScreenPoint(shown.transform.position); }

  /// <summary>A finger on a screen point: it begins in one frame and ends in the next.</summary>
  public static void Tap(Vector2 point)
  {
    Input.GiveTouch(new Touch { phase = TouchPhase.Began, position = point });
    EngineLoop.RunFrame();
    Input.GiveTouch(new Touch { phase = TouchPhase.Ended, position = point });
    EngineLoop.RunFrame();
  }

  /// <summary>A finger dragged halfway up the screen from one x to another: it begins, moves and ends in three frames.</summary>
  public static void Drag(float from, float to) { Drag(new Vector2(from, Screen.height / 2f), new Vector2(to, Screen.height / 2f)); }

  /// <summary>A finger dragged from one screen point to another: it begins, moves and ends in three frames.</summary>
  public static void Drag(Vector2 from, Vector2 to)
  {
    foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended })
    {
      Input.GiveTouch(new Touch { phase = phase, position = phase == TouchPhase.Began ? from : to });
      EngineLoop.RunFrame();
    }
  }

  /// <summary>Each unset serialized field of the component holding a scene part (a component or an object) gets an object of
  /// its own under it, as a scene gives each part; so do the parts' own fields, to the depth given.</summary>
  public static void Fill(Component component, int depth = 2)
  {
    for (Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
      foreach (FieldInfo field in t.GetFields(FIELDS | BindingFlags.DeclaredOnly))
      {
        if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.GetValue(component) as UnityEngine.Object != null
            || !(typeof(Component).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(GameObject))) continue;
        GameObject go = new GameObject(field.Name);
        go.transform.SetParent(component.transform);
        Type type = field.FieldType == typeof(Renderer) ? typeof(MeshRenderer) : field.FieldType;
        object part = type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : (object)go.AddComponent(type);
        if (part is Renderer renderer) renderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        if (part is AlriLix sprite) sprite.MeshRenderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        field.SetValue(component, part);
        if (part is MonoBehaviour script && depth > 1) Fill(script, depth - 1);
      }
  }
}
