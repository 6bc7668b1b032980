// Stand-in for UnityEngine.MissingReferenceException (Unity engine): thrown on use of a destroyed object.
namespace UnityEngine
{
  public class MissingReferenceException : System.Exception
  {
  }
}
