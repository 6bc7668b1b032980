using System;
using PocketPonies.Overworld;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// A mission's panel in the character dialog: its stage title, a lock while the mission cannot be played
  /// (its turn has not come, or the player's ponies cannot fill its slots), and the play button. A panel away from the centre of the scroller is drawn smaller.
  /// </summary>
  public class MissionPanelBase : MonoBehaviour
  {
    private const string TITLE_KEY_FORMAT = "MISSION_PANEL_STAGE_{0}";

    [SerializeField]
    private LocalizedText m_Title;
    [SerializeField]
    private UIButton m_PlayButton;
    [SerializeField]
    private GameObject m_Lock;
    [SerializeField]
    private float m_SmallScale = 0.8f;

    /// <summary>
    /// Told when the play button of an unlocked panel fires.
    /// </summary>
    public event Action OnPlayButtonFired;

    public Vector3 PlayButtonPosition { get { return m_PlayButton.transform.position; } }

    public bool IsLocked { get; private set; }

    public void Initialize(MissionData missionData, int group)
    {
      m_Title.SetKey(string.Format(TITLE_KEY_FORMAT, group));
      IsLocked = !MissionProgressionManager.Instance.GetMissionProgression(missionData.MissionId).IsUnlocked || !missionData.AreRequirementsAchievable();
      m_Lock.SetActive(IsLocked);
      m_PlayButton.SetEnabled(!IsLocked);
      m_PlayButton.ButtonFiredResponse += FirePlayButton;
    }

    /// <summary>
    /// Full size (true), or the smaller size of a panel away from the centre.
    /// </summary>
    public void SetScale(bool isFullSize)
    {
      transform.localScale = Vector3.one * (isFullSize ? 1f : m_SmallScale);
    }

    private void FirePlayButton()
    {
      if (OnPlayButtonFired != null)
      {
        OnPlayButtonFired();
      }
    }

    private void OnDestroy()
    {
      m_PlayButton.ButtonFiredResponse -= FirePlayButton;
    }
  }
}
