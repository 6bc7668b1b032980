// Stand-in for UnityEngine.TextAnchor, TextAlignment and FontStyle (Unity engine): how text is placed and styled.
namespace UnityEngine
{
  public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
  public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
  public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
}
