/*
 * Chooses and loads the dialog ScriptableObject for an NPC from Resources. The mission-list
 * overload turns the count of completed missions into a stage number. The private loader builds
 * the object name from the NPC id, stage and start flag, skips dialogs the save data already
 * holds, and loads the result. The parameterless overload uses the inspector debug fields and
 * skips the save check.
 */
using PocketPonies.Overworld.Utilities;
using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Overworld;

namespace PocketPonies.CharacterDialog
{
  public class DialogObjectLoader : MonoBehaviour
  {
    private const string DIALOG_OBJECT_PATH_FORMAT = "ScriptableObjects/Scenes/CharacterDialog/{0}";

    [HeaderAttribute("DEBUG")]
    [TypeSafeEnum(typeof(PocketPonies.Overworld.eOverworldNPCId))]
    [SerializeField]
    private string m_NpcId = (string)PocketPonies.Overworld.eOverworldNPCId.NONE;
    [SerializeField]
    private int m_DebugStageNum = 1;
    [SerializeField]
    private bool m_DebugIsStart = true;
    private DialogObject m_DialogObject;

    /// <summary>
    /// Picks start or end dialogs and shifts the stage base; CharacterDialogContext sets it before
    /// a load.
    /// </summary>
    private bool m_IsStart = true;

    public PocketPonies.Overworld.eOverworldNPCId NPC_Id { get { return (PocketPonies.Overworld.eOverworldNPCId)m_NpcId; } }

    public bool IsStart { get { return m_IsStart; } set { m_IsStart = value; } }

    public DialogObject DialogObject { get { return m_DialogObject; } }

    public bool LoadDialogObject()
    {
      m_IsStart = m_DebugIsStart;
      return LoadDialogObject(m_DebugStageNum, true);
    }

    public bool LoadDialogObject(List<Overworld.MissionData> missionDatas, PocketPonies.Overworld.eOverworldNPCId npcId)
    {
      m_NpcId = (string)npcId;

      // Start dialogs count from 1 and end dialogs from 0, so with 3 missions and 2 completed a
      // start load asks for stage 3 and an end load for stage 2.
      int targetStage = m_IsStart ? 1 : 0;

      for (int i = 0; i < missionDatas.Count; i++)
      {
        if (Singleton<MissionProgressionManager>.Instance.GetMissionProgression(missionDatas[i].MissionId).IsCompleted)
        {
          ++targetStage;
        }
      }

      // With 3 missions all completed, a start load reaches stage 4, which is above 3, so nothing
      // loads.
      if (m_IsStart && targetStage > missionDatas.Count) // No start dialog once every mission in the datas is completed
      {
        return false;
      }

      return LoadDialogObject(targetStage);
    }

    private bool LoadDialogObject(int stageNumber, bool isDebug = false)
    {
      // Cleared first so that any failed load leaves DialogObject null.
      m_DialogObject = null;

      string objectName = OverworldUtilities.GetDialogObjectName((PocketPonies.Overworld.eOverworldNPCId)m_NpcId, stageNumber, m_IsStart);

      string path = string.Empty;

      if (!isDebug)
      {
        if (SaveManager.Instance.Load(objectName, false) && !SaveManager.Instance.TwilightSparkleChallengeDialogFTUX && m_NpcId != (string)PocketPonies.Overworld.eOverworldNPCId.DISCORD)
        { // allow repeat play through of Discord dialogs every time
          return false;
        }
      }

      if (m_NpcId == (string)PocketPonies.Overworld.eOverworldNPCId.DISCORD)
      {
        // For this NPC an empty object name ends the load without touching Resources.
        if (string.IsNullOrEmpty(objectName))
        {
          return false;
        }
      }

      if (m_DialogObject == null)
      {
        path = string.Format(DIALOG_OBJECT_PATH_FORMAT, objectName);
        m_DialogObject = Resources.Load<DialogObject>(path);
      }

      if (m_DialogObject == null)
      {
        Debug.LogWarning("Could not find dialog object at path: \"" + path + "\".");

        return false;
      }

      return true;
    }
  }
}
