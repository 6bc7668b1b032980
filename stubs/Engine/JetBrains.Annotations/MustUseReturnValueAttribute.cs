// Stand-in for JetBrains.Annotations.MustUseReturnValueAttribute (JetBrains annotations): a marker for code analysis.
namespace JetBrains.Annotations
{
  [System.AttributeUsage(System.AttributeTargets.Method)]
  public sealed class MustUseReturnValueAttribute : System.Attribute { }
}
