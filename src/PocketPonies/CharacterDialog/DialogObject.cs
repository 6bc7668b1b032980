using System;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// One dialog of a character (ScriptableObjects/Scenes/CharacterDialog/{NPC}_Stage{n}_{Start|End}): its
  /// lines in order, each a localized text with its voice-over and the animation the character plays, and
  /// the colour of the text.
  /// </summary>
  public class DialogObject : ScriptableObject
  {
    [Serializable]
    public class DialogPair
    {
      [SerializeField]
      private string m_LocalizedKey;
      [SerializeField]
      private string m_VOKey;
      [SerializeField]
      private string m_AnimationName;

      public string LocalizedKey { get { return m_LocalizedKey; } }
      public string VOKey { get { return m_VOKey; } }
      public string AnimationName { get { return m_AnimationName; } }
    }

    [SerializeField]
    private Color m_TextColor = Color.black;
    [SerializeField]
    private DialogPair[] m_DialogPairs = new DialogPair[0];

    public Color TextColor { get { return m_TextColor; } }

    public DialogPair[] DialogPairs { get { return m_DialogPairs; } }
  }
}
