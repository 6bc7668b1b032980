using PocketPonies.Overworld;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// The name plate of the character the player talks to (its localized name, NAME_{NPC}).
  /// </summary>
  public class CharacterDialogNPCName : MonoBehaviour
  {
    private const string NAME_KEY_FORMAT = "NAME_{0}";

    [SerializeField]
    private LocalizedText m_Name;

    public void Initialize(ChallengeEntityData challengeEntityData)
    {
      m_Name.SetKey(string.Format(NAME_KEY_FORMAT, challengeEntityData.NPCId));
    }
  }
}
