using System.Collections.Generic;
using PocketPonies.Overworld;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// A mission's entry in the dialog's scroller (its id is the mission's): it holds the mission's panel,
  /// and its play button tells OnMissionStartTriggered (this entry, the button's position).
  /// </summary>
  public class MissionPanelScrollDataItem : ScrollDataItem
  {
    [SerializeField]
    private MissionPanelBase m_Panel;

    public MissionPanelBase Panel { get { return m_Panel; } }

    public MissionData MissionData { get; private set; }

    /// <summary>
    /// Readies the panel for the mission; its renderers draw with copies of their materials shared by all
    /// the panels (one copy an original), so that fading the panels leaves the scene's materials alone.
    /// </summary>
    public void Initialize(int index, MissionData missionData, int group, Dictionary<Material, Material> sharedMaterials)
    {
      MissionData = missionData;
      ItemId = missionData.MissionId;
      m_Panel.Initialize(missionData, group);
      m_Panel.OnPlayButtonFired += OnPlayButtonFired;

      foreach (Renderer panelRenderer in GetComponentsInChildren<Renderer>(true))
      {
        Material original = panelRenderer.sharedMaterial;
        if (!sharedMaterials.ContainsKey(original))
        {
          sharedMaterials.Add(original, new Material(original));
        }
        panelRenderer.sharedMaterial = sharedMaterials[original];
      }
    }

    /// <summary>
    /// Shows (toggle) or hides the panel.
    /// </summary>
    public void ToggleRevealPanel(ChallengeEntityData challengeEntityData, bool toggle)
    {
      m_Panel.gameObject.SetActive(toggle);
    }

    private void OnPlayButtonFired()
    {
      GameEvents.Fire(GameEvent.OnMissionStartTriggered, this, m_Panel.PlayButtonPosition);
    }
  }
}
