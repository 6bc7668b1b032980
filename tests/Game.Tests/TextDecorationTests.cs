/*
 * Builds labels the way a scene would, pumps frames, and checks the text-decoration components
 * against widths worked from characterSize. The shadow copy follows its label's text, colour and
 * fitted size; long text wraps and then shrinks into its BoxCollider; and the underline tracks the
 * text's width. Private fields are set through Wiring, so each test depends on those field names.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// V8 text shadows, V10 text fitted to its box, V11 underline: the components on objects built as a scene
/// would build them, run by the frame loop. The stand-in's text is 0.5 × characterSize wide a character.
/// </summary>
public class TextDecorationTests : GameTest
{
  [Fact]
  public void BoundedShadowCopiesTheFittedTextAndItsColour()
  {
    GameObject go = new GameObject("Label");
    go.AddComponent<TextMesh>().characterSize = 1f;
    BoundedTextShadow label = go.AddComponent<BoundedTextShadow>();
    go.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
    Wiring.Set(label, "m_Offset", new Vector3(0.1f, -0.1f, 0f));

    // 8 characters at size 1 are 4 wide, but the box is 2 wide, so the label shrinks to 0.5. The
    // shadow copies that size, and its offset (0.1, -0.1) is scaled with it to (0.05, -0.05).
    label.UpdateText("abcdefgh");
    Frames(1);
    TextMesh shadow = go.transform.GetChild(0).GetComponent<TextMesh>();
    Assert.Equal("abcdefgh", shadow.text);
    Assert.Equal(0.5f, go.GetComponent<TextMesh>().characterSize, 4);
    Assert.Equal(0.5f, shadow.characterSize, 4);
    Assert.Equal(new Vector3(0.05f, -0.05f, 0f), shadow.transform.localPosition);
    // The shadow child carries no BoundedTextShadow of its own, so it does not create a shadow in
    // turn.
    Assert.True(shadow.GetComponent<BoundedTextShadow>() == null);

    label.SetShadowColor(Color.red);
    // No frame is pumped here: once the child exists, UpdateText updates it at once. "ab" is 1
    // wide and fits at size 1, so the size goes back up.
    label.UpdateText("ab");
    // A second update reuses the existing child instead of adding another.
    Assert.Equal(1, go.transform.childCount);
    Assert.Equal(Color.red, shadow.color);
    Assert.Equal("ab", shadow.text);
    Assert.Equal(1f, shadow.characterSize, 4);
  }

  [Fact]
  public void LocalizedShadowFollowsTheKeyTextAndSize()
  {
    GameObject go = new GameObject("Name");
    TextMesh text = go.AddComponent<TextMesh>();
    LocalizedTextShadow label = go.AddComponent<LocalizedTextShadow>();
    TextMesh shadow = new GameObject("Shadow").AddComponent<TextMesh>();
    shadow.transform.SetParent(go.transform, false);
    Wiring.Set(label, "m_ShadowText", shadow);
    Wiring.Set(label, "m_Offset", new Vector3(0.1f, -0.1f, 0f));
    label.m_DefaultText = "Pony";

    // A known key sets the localized text on both meshes; an unknown key falls back to
    // m_DefaultText on both.
    label.SetKey("CONFIRM_BUTTON_MSG");
    Assert.Equal("OK", shadow.text);
    label.SetKey("NO_SUCH_KEY");
    Assert.Equal("Pony", text.text);
    Assert.Equal("Pony", shadow.text);

    label.SetShadowColor(Color.black);
    // SetTextColor recolours only the main text; the shadow keeps the black set just before.
    label.SetTextColor(Color.red, true);
    Assert.Equal(Color.red, text.color);
    Assert.Equal(Color.black, shadow.color);

    text.characterSize = 2f;
    // RefreshText copies the new size to the shadow and scales the offset by it: 0.1 × 2 = 0.2.
    label.RefreshText();
    Assert.Equal(2f, shadow.characterSize);
    Assert.Equal(new Vector3(0.2f, -0.2f, 0f), shadow.transform.localPosition);
  }

  [Fact]
  public void SpecialTextWrapsWordsThenShrinksToTheBox()
  {
    GameObject go = new GameObject("Special");
    SpecialLocalizedText text = go.AddComponent<SpecialLocalizedText>();
    go.GetComponent<TextMesh>().characterSize = 1f;
    go.GetComponent<BoxCollider>().size = new Vector3(4f, 1f, 1f);
    text.m_IsMultiline = true;

    // The longest wrapped line has 14 characters, which is 7 wide at size 1, so fitting the 4-wide
    // box gives a size of 4/7.
    text.UpdateText("aaaa bbbb cccc dddd");
    Assert.Equal("aaaa bbbb cccc\ndddd", text.CurrentText);
    Assert.Equal(4f / 7f, text.TextMesh.characterSize, 4);

    text.m_IsMultiline = false;
    // 800 characters on one line would need a size of 0.01 (800 × 0.5 × 0.01 = 4); the size stops
    // at m_CharacterSizeMin.
    text.UpdateText(new string('x', 800));
    Assert.Equal(text.m_CharacterSizeMin, text.TextMesh.characterSize, 4);
  }

  [Fact]
  public void UnderlineSitsUnderTheTextAndFollowsIt()
  {
    GameObject go = new GameObject("Underlined");
    go.transform.position = new Vector3(5f, 0f, 0f);
    UnderlineText underline = go.AddComponent<UnderlineText>();
    underline.m_SpaceBetweenLineAndText = 0.1f;
    go.GetComponent<TextMesh>().text = "abcd";
    Frames(1);
    LineRenderer line = go.GetComponent<LineRenderer>();
    // The line is in local space, so the object's x of 5 does not appear. "abcd" is 4 × 0.5 = 2
    // wide, and the line sits m_SpaceBetweenLineAndText below y = -1.
    Assert.Equal(new Vector3(0f, -1.1f, 0f), line.GetPosition(0));
    Assert.Equal(new Vector3(2f, -1.1f, 0f), line.GetPosition(1));
    Assert.False(line.useWorldSpace);

    go.GetComponent<TextMesh>().text = "ab";
    // After one frame the end point follows the shorter text: "ab" is 1 wide.
    Frames(1);
    Assert.Equal(new Vector3(1f, -1.1f, 0f), line.GetPosition(1));
  }
}
