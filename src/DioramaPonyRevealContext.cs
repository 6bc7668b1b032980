using System;
using System.Collections.Generic;
using PocketPonies.MysteryBoxes;
using PocketPonies.Utilities;
using UnityEngine;

/// <summary>
/// Reveals the ponies won from mystery boxes on their dioramas, one after another: each reveal slides
/// the pony's diorama in while the won picture flies onto the pony, then shows the title. The pony
/// then shows as owned; a diorama the reveals complete plays its completion sequence once its last
/// reveal is over. The ponies screen is called back when all are done.
/// </summary>
public class DioramaPonyRevealContext : Context
{
    #region Constants

    private const float PONY_MOVE_TIME = 1.35f;
    private const float GOD_RAYS_FADE_TIME = 0.5f;

    #endregion

    #region Inspector Variables

    [SerializeField]
    private Transform m_Shelves;
    [SerializeField]
    private DioramaCompleteContext m_DioramaCompleteContext;
    [SerializeField]
    private Vector3 m_DioramaOffscreenRightPosition = new Vector3(2000f, 0f, 0f);
    [SerializeField]
    private Vector3 m_DioramaOffscreenLeftPosition = new Vector3(-2000f, 0f, 0f);

    #endregion

    #region Variables

    private Timer m_PonyTimer = new Timer(PONY_MOVE_TIME);
    private Action m_OnRevealDone;
    private DioramaPonyRevealReward m_PonyReward;
    private Vector3 m_PonyStartPosition;
    private Vector3 m_PonyTargetPosition;
    private List<string> m_CompletedDioramaIds = new List<string>();
    private List<PonyScrollDataItem> m_CompletedDioramas = new List<PonyScrollDataItem>();
    private List<ePocketPonyId> m_RevealedPonyIds = new List<ePocketPonyId>();

    #endregion

    #region Properties

    public Timer PonyTimer { get { return m_PonyTimer; } }

    public bool IsFirstReveal { get; private set; }

    public string LastViewKey { get; set; }

    public Transform Shelves { get { return m_Shelves; } }

    public Vector3 DioramaOffscreenRightPosition { get { return m_DioramaOffscreenRightPosition; } }

    public Vector3 DioramaOffscreenLeftPosition { get { return m_DioramaOffscreenLeftPosition; } }

    public PonyScrollDataItem SelectedDiorama { get; set; }

    public DisplayPonyDiorama TargetPony { get; private set; }

    /// <summary>
    /// The dioramas (ids) that the ponies being revealed complete.
    /// </summary>
    public List<string> CompletedDioramaIds { get { return m_CompletedDioramaIds; } }

    public List<PonyScrollDataItem> CompletedDioramas { get { return m_CompletedDioramas; } }

    #endregion

    #region Unity Methods

    protected override void Update()
    {
        base.Update();

        // The slide-in state runs the pony timer; the won picture follows it onto its pony.
        if (m_PonyReward != null && m_PonyTimer.IsStarted)
        {
            m_PonyReward.transform.position = Vector3.Lerp(m_PonyStartPosition, m_PonyTargetPosition, m_PonyTimer.Ratio);
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Readies the reveal of the current reward (if any) and the states; onRevealDone is called when
    /// every reveal is over.
    /// </summary>
    public void Initialize(Action onRevealDone)
    {
        m_OnRevealDone = onRevealDone;
        m_PonyTimer.m_OnDone = OnPonyMoveDone;
        IsFirstReveal = true;

        if (MysteryBoxRewardManager.Instance.RemainingRewardReveals > 0)
        {
            SetPonyReward(MysteryBoxRewardManager.Instance.CurrentReward);
            CheckForDioramaCompletion(MysteryBoxRewardManager.Instance.CurrentRewardId);
        }

        foreach (DioramaPonyRevealState state in GetComponentsInChildren<DioramaPonyRevealState>(true))
        {
            state.AssignContext(this);
            state.Initialize();
        }
    }

    /// <summary>
    /// The index of the pony's diorama in the ponies screen's order (-1 when it is not listed).
    /// </summary>
    public int FindDioramaIndex(ePocketPonyId ponyId)
    {
        return eSaddlebagDiorama.DioramaOrderList.IndexOf(PocketPonyDataManager.Instance.GetDioramaForPony(ponyId).DioramaId);
    }

    public void SetPonyReward(DioramaPonyRevealReward reward)
    {
        m_PonyReward = reward;
        if (m_PonyReward != null)
        {
            m_PonyStartPosition = m_PonyReward.transform.position;
        }
    }

    /// <summary>
    /// Notes the pony's diorama when the pony completed it.
    /// </summary>
    public void CheckForDioramaCompletion(ePocketPonyId ponyId)
    {
        eSaddlebagDiorama diorama = PocketPonyDataManager.Instance.GetDioramaForPony(ponyId).DioramaId;
        if (PocketPonyDataManager.Instance.IsDioramaCompleted(diorama) && !m_CompletedDioramaIds.Contains(diorama))
        {
            m_CompletedDioramaIds.Add(diorama);
        }
    }

    /// <summary>
    /// The pony the won picture lands on, where it stands with its diorama in place.
    /// </summary>
    public void UpdateTargetPonyAndPosition(DisplayPonyDiorama pony)
    {
        TargetPony = pony;
        if (pony != null)
        {
            m_PonyTargetPosition = pony.transform.position;
        }
    }

    public void StartContext()
    {
        SetCurrentState(eDioramaPonyRevealStateId.SLIDE_IN);
    }

    /// <summary>
    /// Focus coming back to the ponies screen: nothing of the reveal waits on it (its steps run on
    /// their own timers, with touches off), so it goes on as it was.
    /// </summary>
    public void OnContextGainFocus(Dictionary<string, object> parameters)
    {
    }

    public void FadeGodRays()
    {
        if (m_PonyReward != null && m_PonyReward.GodRays.activeSelf)
        {
            GameObject godRays = m_PonyReward.GodRays;
            StartCoroutine(FadeUtilities.FadeRenderer(new List<Renderer>(godRays.GetComponentsInChildren<Renderer>()), 0f, GOD_RAYS_FADE_TIME, () => godRays.SetActive(false)));
        }
    }

    /// <summary>
    /// The reveals are over and the ponies screen is done with them: the won pictures go.
    /// </summary>
    public void Cleanup()
    {
        MysteryBoxRewardManager.Instance.ClearRewards();
        m_CompletedDioramaIds.Clear();
        m_CompletedDioramas.Clear();
        m_RevealedPonyIds.Clear();
        m_PonyReward = null;
        TargetPony = null;
        SelectedDiorama = null;
    }

    /// <summary>
    /// When the reveal's states are over, the pony is shown and the next reveal (or the diorama's
    /// completion) follows.
    /// </summary>
    public override void SetCurrentState(string stateId)
    {
        base.SetCurrentState(stateId);

        if (m_CurrentState == null && m_OnRevealDone != null)
        {
            OnRevealStatesDone();
        }
    }

    #endregion

    #region Private Methods

    private void OnPonyMoveDone()
    {
        if (m_PonyReward != null)
        {
            m_PonyReward.transform.position = m_PonyTargetPosition;
        }
    }

    private void OnRevealStatesDone()
    {
        ePocketPonyId ponyId = MysteryBoxRewardManager.Instance.CurrentRewardId;
        if (TargetPony != null)
        {
            // The pony shows as owned where its picture stood.
            TargetPony.PonySprite.transform.parent.gameObject.SetActive(true);
            TargetPony.UnlockPony();
            TargetPony.Refresh();
        }

        if (m_PonyReward != null)
        {
            m_PonyReward.PonyRenderer.enabled = false;
        }

        m_RevealedPonyIds.Add(ponyId);
        IsFirstReveal = false;
        MysteryBoxRewardManager.Instance.OnRewardRevealed();

        // A completed diorama celebrates once no later reveal is on it.
        bool isLastOnDiorama = !MysteryBoxRewardManager.Instance.HasRewardReveal(rewardId => FindDioramaIndex(rewardId) == FindDioramaIndex(ponyId));
        if (SelectedDiorama != null && m_CompletedDioramaIds.Contains(SelectedDiorama.ItemId) && isLastOnDiorama)
        {
            m_DioramaCompleteContext.StartContext(SelectedDiorama, m_RevealedPonyIds, StartNextReveal);
        }
        else
        {
            StartNextReveal();
        }
    }

    private void StartNextReveal()
    {
        if (MysteryBoxRewardManager.Instance.RemainingRewardReveals > 0)
        {
            SetPonyReward(MysteryBoxRewardManager.Instance.CurrentReward);
            CheckForDioramaCompletion(MysteryBoxRewardManager.Instance.CurrentRewardId);
            StartContext();
        }
        else
        {
            Action onRevealDone = m_OnRevealDone;
            m_OnRevealDone = null;
            onRevealDone();
        }
    }

    #endregion
}
