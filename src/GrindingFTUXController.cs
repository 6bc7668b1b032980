using UnityEngine;
using System.Collections.Generic;
using PocketPonies.Overworld;
using PocketPonies.Overworld.Utilities;

public class GrindingFTUXController : MonoBehaviour
{
	private const string NAV_HINT_CIRCLE_HINT_ID = "GrindingFTUXReplayCircleHint";
	private const string PANEL_CIRCLE_HINT_ID = "GrindingFTUXPanelCircleHint";
	private const float PANEL_CIRCLE_HINT_RADIUS = 150f;
	private System.Action m_OnFTUXDone;
	public List<string> m_CurrentNPCsMissions = new List<string>();

	public void StartFTUX(Vector3 circleHintTarget, HintIcon replayHint, System.Action onDone = null, string vo = "")
	{
		m_OnFTUXDone = onDone;

		// Steps 1, 2, 3 and 5 have a tutorial here; any other count plays nothing and onDone is
		// never called.
		if(SaveManager.Instance.GrindingFTUXCount == 1)
		{
			PlayLockedChallengePanelFTUX(circleHintTarget, vo);
		}
		else if(SaveManager.Instance.GrindingFTUXCount == 2)
		{
			PlayNavigationHintFTUX(replayHint);
		}
		else if(SaveManager.Instance.GrindingFTUXCount == 3)
		{
			PlayChallengePanelFTUX(circleHintTarget);
		}
		else if(SaveManager.Instance.GrindingFTUXCount == 5)
		{
			PlayEndOfFTUXVO();
		}
	}

	/// <summary>
	/// Sets the list of mission IDs a NPC has
	/// </summary>
	public void SetCurrentNPCsMissions(List<string> missionIDs)
	{
		// The list is stored by reference, not copied.
		m_CurrentNPCsMissions = missionIDs;
	}

	/// <summary>
	/// Checks if the NPC has the next mission to play
	/// </summary>
	public bool CanPlayWhiteStarFTUX()
	{
		if(m_CurrentNPCsMissions == null || m_CurrentNPCsMissions.Count <= 0)
		{
			return false;
		}

		string nextMissionId = Singleton<MissionProgressionManager>.Instance.GetNextMissionID();
		if(!string.IsNullOrEmpty(nextMissionId))
		{
			// True only when the globally next mission belongs to this NPC.
			return m_CurrentNPCsMissions.Contains(nextMissionId);
		}
		return false;
	}

	/// <summary>
	/// Has any mission completed, or unlocked
	/// </summary>
	public bool CanPlayReplayIconFTUX()
	{
		// Throws if SetCurrentNPCsMissions was given null.
		foreach(string missionID in m_CurrentNPCsMissions)
		{
			if(Singleton<MissionProgressionManager>.Instance.GetMissionProgression(missionID).IsCompleted ||
			   Singleton<MissionProgressionManager>.Instance.GetMissionProgression(missionID).IsUnlocked)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Results page hooking into the challenge panel button
	/// 1. Highlight all the locked challenge panels
	/// 2. Play VO
	/// 3. Disable touch manager
	/// </summary>
	private void PlayLockedChallengePanelFTUX(Vector3 circleHintTarget, string vo)
	{
		// Disable touch from character dialog screen
		SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;

		//circle hint
		SingletonComponent<HintManager>.Instance.PlayCircleHint(PANEL_CIRCLE_HINT_ID, circleHintTarget, PANEL_CIRCLE_HINT_RADIUS);

		// The VO key is passed both as the text and as the final argument.
		SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, vo, circleHintTarget, PANEL_CIRCLE_HINT_RADIUS,
		null, null, OnLockedChallengePanelVODone, GameEvent.OnLockedPanelButtonFire, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT, vo);
	}

	/// <summary>
	/// Highlight the touch icon
	/// </summary>
	private void PlayNavigationHintFTUX(HintIcon replayHint)
	{
		// With no hint icon nothing plays and touch and the callback are left unchanged.
		if(replayHint != null)
		{
			// Disable touch from character dialog screen
			SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;

			// The highlight radius uses half the icon height, while the circle hint below uses the
			// full height.
			SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, "FTUX_GRINDING_NAV_ICON",
			replayHint.transform.position, OverworldUtilities.GetRendererBounds(replayHint.gameObject).extents.y,
			null, null, OnNavigationHintVODone, GameEvent.OnReplayHintShown, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT);

			// Overworld: Hint: Play Icon
			SingletonComponent<HintManager>.Instance.PlayCircleHint(NAV_HINT_CIRCLE_HINT_ID, replayHint.transform.position, OverworldUtilities.GetRendererBounds(replayHint.gameObject).size.y);
		}
	}

	/// <summary>
	/// Results page hooking into the challenge panel button
	/// 1. Highlight the challenge panel button
	/// 2. Play VO
	/// 3. Disable touch manager
	/// </summary>
	private void PlayChallengePanelFTUX(Vector3 circleHintTarget)
	{
		// Disable touch from character dialog screen
		SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;

		//circle hint
		SingletonComponent<HintManager>.Instance.PlayCircleHint(PANEL_CIRCLE_HINT_ID, circleHintTarget, PANEL_CIRCLE_HINT_RADIUS);

		SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, "FTUX_GRINDING_REWARDS", circleHintTarget, PANEL_CIRCLE_HINT_RADIUS,
		null, null, OnChallengePanelVODone, GameEvent.OnShowGrindingPanelFTUX, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT);
	}

	private void PlayEndOfFTUXVO()
	{
		SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, "FTUX_GRINDING_REMINDER", VisualFtuxManager.ePanelPosition.BOTTOM, 
		null, null, ONFinalVODismissed, GameEvent.OnGrindingFTUXComplete, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT);
	}

	/// <summary>
	/// Disable the FTUXs in hopes of triggering the next step in the flow
	/// </summary>
	private void ONFinalVODismissed()
	{
		// Marks the whole sequence complete so StartFTUX plays nothing further.
		SaveManager.Instance.SetGrindingFTUXStep(SaveManager.eGrindingFTUXSteps.COMPLETE);
		if(m_OnFTUXDone != null)
		{
			m_OnFTUXDone();
		}
	}

	/// <summary>
	/// Called when the navigation hint VO is done
	/// </summary>
	private void OnNavigationHintVODone()
	{
		// Re-enable touch from character dialog screen
		SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
		SingletonComponent<HintManager>.Instance.StopHint(NAV_HINT_CIRCLE_HINT_ID);

		// Each completion handler restores touch, stops its hint, then advances the saved step
		// before calling back.
		SaveManager.Instance.SetGrindingFTUXStep(SaveManager.eGrindingFTUXSteps.PLAY_CHARACTER_DIALOG_CIRCLE_HINT);
		if(m_OnFTUXDone != null)
		{
			m_OnFTUXDone();
		}
	}

	/// <summary>
	/// Called when the challenge panel VO is done
	/// </summary>
	private void OnChallengePanelVODone()
	{
		// Re-enable touch from character dialog screen
		SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
		SingletonComponent<HintManager>.Instance.StopHint(PANEL_CIRCLE_HINT_ID);

		SaveManager.Instance.SetGrindingFTUXStep(SaveManager.eGrindingFTUXSteps.PLAY_CHALLENGE_VO);
		if(m_OnFTUXDone != null)
		{
			m_OnFTUXDone();
		}
	}

	/// <summary>
	/// Called when the locked challenge panel VO is done
	/// </summary>
	private void OnLockedChallengePanelVODone()
	{
		// Re-enable touch from character dialog screen
		SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
		SingletonComponent<HintManager>.Instance.StopHint(PANEL_CIRCLE_HINT_ID);

		SaveManager.Instance.SetGrindingFTUXStep(SaveManager.eGrindingFTUXSteps.PLAY_REPLAY_CIRCLE_HINT);
		if(m_OnFTUXDone != null)
		{
			m_OnFTUXDone();
		}
	}
}
