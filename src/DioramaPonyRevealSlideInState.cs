/*
 * Slides the shelves and a rewarded diorama into view for each mystery box reward reveal, then
 * marks the state done. Initialize takes the scroll controller's selected item as the final
 * diorama and calls InitializeDiorama, which picks, loads or reuses the diorama for the current
 * reward, prepares its ponies and parks it off screen right. OnBegin repeats that preparation when
 * a diorama from an earlier reveal is still held. UpdateState then runs two eased phases for the
 * shelves (first diorama only) and two for the diorama, each overshooting by POSITION_OFFSET
 * before settling, while any earlier diorama slides off to the left. OnEnd resets the timers,
 * records completed dioramas and decides whether the shown diorama is kept as m_LastDiorama or
 * destroyed.
 */
using TelraTia.Extensions;
using PocketPonies.MysteryBoxes;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State used to slide in rewarded diorama pieces
/// </summary>
public class DioramaPonyRevealSlideInState : DioramaPonyRevealState
{
    /// <summary>
    /// Constants
    /// </summary>
    private const float TIME_BEFORE_DIORAMA_SLIDE_IN = 0.6f;
    /// <summary>
    /// Resource path passed to Resources.Load, with {0} filled by the diorama id that
    /// PocketPonyDataManager returns for the current reward pony.
    /// </summary>
    private const string DIORAMA_PATH = "Prefabs/Scenes/SaddleBag/SaddlebagPonies/{0}_ScrollDataItem";
    /// <summary>
    /// Overshoot distance: the shelves first rise this far above their resting point, and the
    /// diorama first stops this far left of m_DioramaEndPosition, before both settle.
    /// </summary>
    private const float POSITION_OFFSET = 100f;

    /// <summary>
    /// SerializeField
    /// </summary>
    [SerializeField]
    private ScrollItemController m_ScrollItemController;
    [SerializeField]
    private Transform m_ShelvesOffscreenTransform;
    [SerializeField]
    private Transform m_ScaleObjectTransform;
    
    /// <summary>
	/// SFX
	/// </summary>
	[Header("SFX")]
    [SerializeField]
    private AudioClip m_DioramaSlideInSFX;

    /// <summary>
    /// Private
    /// Timer
    /// </summary>
    private Timer m_DioramaWaitTime = new Timer(TIME_BEFORE_DIORAMA_SLIDE_IN);
    /// <summary>
    /// The shelf and diorama moves each run as a longer first phase followed by a shorter settle
    /// phase; only the final diorama timer decides when the state is done.
    /// </summary>
    private Timer m_ShelfInitialMoveTime = new Timer(0.5f);
    private Timer m_DioramaInitialMoveTime = new Timer(0.5f);
    private Timer m_ShelfFinalMoveTime = new Timer(0.25f);
    private Timer m_DioramaFinalMoveTime = new Timer(0.25f);

    /// <summary>
    /// Vector3
    /// </summary>
    private Vector3 m_ShelvesEndPosition;
    private Vector3 m_ShelvesInitialTargetPosition;
    private Vector3 m_DioramaInitialTargetPosition;
    /// <summary>
    /// Local position where the selected diorama comes to rest; with the zero default the
    /// first-phase target becomes (-100, 0, 0).
    /// </summary>
    private Vector3 m_DioramaEndPosition = Vector3.zero;
    private Vector3 m_TempPositions;

    /// <summary>
    /// Shared materials
    /// </summary>
    private Dictionary<Material, Material> m_SharedMaterials = new Dictionary<Material, Material>();

    /// <summary>
    /// Bool
    /// </summary>
    private bool m_DioramaMoveStarted;

    /// <summary>
    /// PonyScrollDataItem
    /// </summary>
    private PonyScrollDataItem m_LastDiorama;
    /// <summary>
    /// Diorama selected in the scroll controller at Initialize; reused when a reward's diorama id
    /// matches it or its resource fails to load, and set to null after the last reveal.
    /// </summary>
    private PonyScrollDataItem m_FinalDiorama;

    /// <summary>
    /// Float
    /// </summary>
    private float m_TempZ;
    private float m_TempY;

    /// <summary>
    /// On destroy
    /// </summary>
    override protected void OnDestroy()
    {
        base.OnDestroy();
        // Keys are copied first so the loop can write to the dictionary while walking them.
        List<Material> keys = new List<Material>(m_SharedMaterials.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            Destroy(m_SharedMaterials[keys[i]]);
            m_SharedMaterials[keys[i]] = null;
        }

        m_SharedMaterials.Clear();
    }

    /// <summary>
    /// Update State
    /// </summary>
    override public void UpdateState()
    {
        // Update timer
        m_DioramaWaitTime.Update();
        // Every timer, including the context's shared pony timer, is advanced here each frame,
        // whether or not it is running.
        m_ShelfInitialMoveTime.Update();
        m_DioramaInitialMoveTime.Update();
        m_ShelfFinalMoveTime.Update();
        m_DioramaFinalMoveTime.Update();
        m_DioramaPonyRevealContext.PonyTimer.Update();

        // Check diorama time and update position
        if (m_DioramaMoveStarted == false && m_DioramaWaitTime.IsDone == true)
        {
            m_DioramaMoveStarted = true;

			// Play SFX
			if (m_DioramaPonyRevealContext.IsFirstReveal)
			{
				AudioManager.Instance.PlaySFX(m_DioramaSlideInSFX);
			}

            // Start timer
            m_DioramaInitialMoveTime.Start();
        }

        // Update shelves
        if (m_LastDiorama == null)
        {
            // Phase one: from the off-screen transform up to the overshoot point above the resting
            // position.
            if (m_ShelfInitialMoveTime.IsDone == false && m_ShelfInitialMoveTime.IsStarted == true)
            {
                MoveShelves(m_ShelvesOffscreenTransform.position, m_ShelvesInitialTargetPosition, m_ShelfInitialMoveTime.Ratio);
            }
            else if (m_ShelfInitialMoveTime.IsDone == true)
            {
                // Resetting the finished first timer makes this branch fire once; from the next
                // frame the else branch runs the settle phase.
                m_ShelfInitialMoveTime.Reset();
                m_ShelfFinalMoveTime.Start();
            }
            else
            {
                // Phase two: from the overshoot point down to the resting position, driven by the
                // final shelf timer.
                MoveShelves(m_ShelvesInitialTargetPosition, m_ShelvesEndPosition, m_ShelfFinalMoveTime.Ratio);
            }
        }

        // Update diorama
        if (m_DioramaMoveStarted == true)
        {
            // Same two-phase pattern as the shelves: from off screen right to 100 left of the end
            // position, then back to the end position.
            if (m_DioramaInitialMoveTime.IsDone == false && m_DioramaInitialMoveTime.IsStarted == true)
            {
                MoveDiorama(m_DioramaPonyRevealContext.DioramaOffscreenRightPosition, m_DioramaInitialTargetPosition, m_DioramaInitialMoveTime.Ratio);
            }
            else if (m_DioramaInitialMoveTime.IsDone == true)
            {
                m_DioramaInitialMoveTime.Reset();
                m_DioramaFinalMoveTime.Start();
            }
            else
            {
                MoveDiorama(m_DioramaInitialTargetPosition, m_DioramaEndPosition, m_DioramaFinalMoveTime.Ratio);
            }
        }

        // End state
        if (m_DioramaFinalMoveTime.IsDone == true)
        {
            m_IsDone = true;
        }
    }

    /// <summary>
    /// Initialize
    /// </summary>
    override public void Initialize()
    {
        // Base call
        base.Initialize();

        // The cast yields null if the selected component is not a PonyScrollDataItem.
        m_FinalDiorama = m_ScrollItemController.GetSelectedComponent() as PonyScrollDataItem;

        // Create and set target diorama positions
        InitializeDiorama();
    }

    /// <summary>
    /// On begin
    /// </summary>
    override public void OnBegin()
    {
        base.OnBegin();

        // After an earlier reveal the diorama must be chosen again for the new reward; on the
        // first run Initialize has already done this.
        if (m_LastDiorama != null)
        {
            if (InitializeDiorama() == false)
            {
                // InitializeDiorama returned false because the reward pony sits in the diorama
                // already on screen; it has retargeted the pony and set m_IsDone, so no timers
                // start.
                return;
            }
        }
        else
        {
            // Start pony movement timer
            m_DioramaPonyRevealContext.PonyTimer.Start();
        }

        // Start timers
        m_ShelfInitialMoveTime.Start();
        m_DioramaWaitTime.Start();
    }

    /// <summary>
    /// On end
    /// </summary>
    override public void OnEnd()
    {
        // Base call
        base.OnEnd();

        // Reset timers
        m_DioramaWaitTime.Reset();
        m_ShelfInitialMoveTime.Reset();
        m_DioramaInitialMoveTime.Reset();
        m_ShelfFinalMoveTime.Reset();
        m_DioramaFinalMoveTime.Reset();

        m_DioramaMoveStarted = false;

        // A selected diorama whose id is in CompletedDioramaIds is added once to
        // CompletedDioramas, which keeps it from being destroyed below on a later reveal.
        if (m_DioramaPonyRevealContext.CompletedDioramaIds.Contains(m_DioramaPonyRevealContext.SelectedDiorama.ItemId) == true)
        {
            if (m_DioramaPonyRevealContext.CompletedDioramas.Contains(m_DioramaPonyRevealContext.SelectedDiorama) == false)
            {
                m_DioramaPonyRevealContext.CompletedDioramas.Add(m_DioramaPonyRevealContext.SelectedDiorama);
            }
        }

        // The previous diorama is destroyed only when it is not the final diorama, not the one
        // just shown and not a completed diorama.
        if (m_LastDiorama != null && string.Compare(m_LastDiorama.ItemId, m_FinalDiorama.ItemId) != 0 && string.Compare(m_LastDiorama.ItemId, m_DioramaPonyRevealContext.SelectedDiorama.ItemId) != 0 && m_DioramaPonyRevealContext.CompletedDioramas.Contains(m_LastDiorama) == false)
        {
            Destroy(m_LastDiorama.gameObject);
            m_LastDiorama = null;
        }

        // With more reveals to come, the diorama just shown becomes m_LastDiorama so the next
        // OnBegin slides it out; otherwise the final diorama reference is dropped.
        if (MysteryBoxRewardManager.Instance.RemainingRewardReveals > 1)
        {
            m_LastDiorama = m_DioramaPonyRevealContext.SelectedDiorama;
        }
        else
        {
            m_FinalDiorama = null;
        }
    }

    /// <summary>
    /// Initialize diorama
    /// </summary>
    private bool InitializeDiorama()
    {
        // Check if new pony
        if (MysteryBoxRewardManager.Instance.RemainingRewardReveals > 1)
        {
            // Get diorama for next pony
            PocketPonyDataManager.sPonyDioramaWrapper nextDioramaData = PocketPonyDataManager.Instance.GetDioramaForPony(MysteryBoxRewardManager.Instance.CurrentRewardId);
            // The next reward belongs to the diorama already on screen, so only the target pony
            // changes and the slide-in is skipped.
            if (m_LastDiorama != null && (nextDioramaData.DioramaId == m_LastDiorama.ItemId))
            {
                // Update reward pony
                m_DioramaPonyRevealContext.UpdateTargetPonyAndPosition(m_LastDiorama.Ponies.Find(x => x.PonyId == MysteryBoxRewardManager.Instance.CurrentRewardId));

                // Prevent state from running
                m_IsDone = true;

                // Stop
                return false;
            }
            else if (nextDioramaData.DioramaId == m_FinalDiorama.ItemId)
            {
                // The next reward's diorama is the scroll controller's selection, so no resource
                // is loaded.
                m_DioramaPonyRevealContext.SelectedDiorama = m_FinalDiorama;
            }
            else
            {
                // Load diorama for next pony
                PonyScrollDataItem diorama = Resources.Load<PonyScrollDataItem>(string.Format(DIORAMA_PATH, nextDioramaData.DioramaId));
                if (diorama != null)
                {
                    // Load diorama
                    PonyScrollDataItem newDiorama = Instantiate<PonyScrollDataItem>(diorama, transform);
                    // The new copy is parented to this state's transform, given the scale object's
                    // local scale and initialized with the shared material map.
                    if (newDiorama != null)
                    {
                        // Set scale and position
                        newDiorama.transform.localScale = m_ScaleObjectTransform.transform.localScale;

                        // Initialize
                        newDiorama.Initialize(m_SharedMaterials, true);

                        // Set as selected diorama
                        m_DioramaPonyRevealContext.SelectedDiorama = newDiorama;
                    }
                }
                else
                {
                    // A missing resource falls back to the final diorama; if Instantiate returns
                    // null instead, SelectedDiorama keeps its previous value.
                    m_DioramaPonyRevealContext.SelectedDiorama = m_FinalDiorama;
                }
            }
        }
        else
        {
            // Final diorama
            if (m_LastDiorama != null && string.Compare(m_LastDiorama.ItemId, m_FinalDiorama.ItemId) == 0)
            {
                // Update reward pony
                m_DioramaPonyRevealContext.UpdateTargetPonyAndPosition(m_FinalDiorama.Ponies.Find(x => x.PonyId == MysteryBoxRewardManager.Instance.CurrentRewardId));

                // Prevent state from running
                m_IsDone = true;

                // Stop
                return false;
            }

            // On the last reveal the final diorama is shown, unless it was already on screen,
            // which the check above handles like the same-diorama case.
            m_DioramaPonyRevealContext.SelectedDiorama = m_FinalDiorama;
        }

        // Set position
        m_DioramaPonyRevealContext.SelectedDiorama.transform.localPosition = m_DioramaEndPosition;

        // Check if completed
        bool isCompletedDiorama = m_DioramaPonyRevealContext.CompletedDioramaIds.Contains(m_DioramaPonyRevealContext.SelectedDiorama.ItemId);

        // Loop ponies
        for (int i = 0; i < m_DioramaPonyRevealContext.SelectedDiorama.Ponies.Count; ++i)
        {
            // Crystals is read at the same index as Ponies, so each rewarded pony's crystal is
            // hidden.
            DisplayPonyDiorama pony = m_DioramaPonyRevealContext.SelectedDiorama.Ponies[i];
            // Rewarded ponies are prepared for unlock, and the pony for the current reward or the
            // mystery box pony also becomes the context's target; non-rewarded ponies on a
            // completed diorama get their normal look.
            if (MysteryBoxRewardManager.Instance.HasReward(pony.PonyId) == true)
            {
                // Update reward pony
                if (pony.PonyId == MysteryBoxRewardManager.Instance.CurrentRewardId || (MysteryBoxRewardManager.Instance.MysteryBoxPonyData != null && pony.PonyId == MysteryBoxRewardManager.Instance.MysteryBoxPonyData.PonyId))
                {
                    m_DioramaPonyRevealContext.UpdateTargetPonyAndPosition(pony);
                }

                // Pre pony with prefab data
                pony.PrepForUnlock(isCompletedDiorama);

                // Disable crystal
                m_DioramaPonyRevealContext.SelectedDiorama.Crystals[i].gameObject.SetActive(false);
            }
            else if (isCompletedDiorama == true)
            {
                // Pre pony with normal material
                pony.PrepForDioramaComplete();
            }
        }

        // Set target position
        if (m_LastDiorama == null && Mathf.Approximately(0f, Vector3.SqrMagnitude(m_DioramaPonyRevealContext.Shelves.position - m_ShelvesOffscreenTransform.position)) == false)
        {
            // The shelves' current position becomes the resting point and the overshoot point is
            // 100 above it; this is skipped when the shelves already sit at the off-screen
            // position, leaving the earlier targets in place.
            m_ShelvesEndPosition = m_ShelvesInitialTargetPosition = m_DioramaPonyRevealContext.Shelves.position;
            m_ShelvesInitialTargetPosition.y += POSITION_OFFSET;

            // Correct position of off screen transform
            m_DioramaPonyRevealContext.Shelves.localPosition = m_ShelvesOffscreenTransform.position;
        }

        // Set target and off screen position
        m_DioramaInitialTargetPosition = m_DioramaEndPosition;
        // With the end at zero, the first-phase target is x = -100.
        m_DioramaInitialTargetPosition.x -= POSITION_OFFSET;

        // Set off screen position
        m_DioramaPonyRevealContext.SelectedDiorama.transform.localPosition = m_DioramaPonyRevealContext.DioramaOffscreenRightPosition;
        // The final diorama is parked off screen right too, so it stays hidden when a different
        // diorama is selected.
        m_FinalDiorama.transform.localPosition = m_DioramaPonyRevealContext.DioramaOffscreenRightPosition;

        return true;
    }

    /// <summary>
    /// Move shelves
    /// </summary>
    private void MoveShelves(Vector3 initial, Vector3 target, float ratio)
    {
        // Save z position
        m_TempZ = m_DioramaPonyRevealContext.Shelves.localPosition.z;

        // Update position
        m_TempPositions = Vector3.Lerp(initial, target, InterpolationAnimation.GetInterpolationRatio(0f, 1f, ratio, InterpolationAnimation.EaseInOutType.Quad));
        // The shelves keep their current z; only x and y follow the quad ease-in-out lerp.
        m_TempPositions.z = m_TempZ;
        m_DioramaPonyRevealContext.Shelves.localPosition = m_TempPositions;
    }

    /// <summary>
    /// Move diorama
    /// </summary>
    private void MoveDiorama(Vector3 initial, Vector3 target, float ratio)
    {
        // Save z position
        m_TempZ = m_DioramaPonyRevealContext.SelectedDiorama.transform.localPosition.z;

        // Update position
        m_TempPositions = Vector3.Lerp(initial, target, InterpolationAnimation.GetInterpolationRatio(0f, 1f, ratio, InterpolationAnimation.EaseInOutType.Quad));
        m_TempPositions.z = m_TempZ;

        // Update position
        m_DioramaPonyRevealContext.SelectedDiorama.transform.localPosition = m_TempPositions;
        // An earlier diorama slides from the end position to off screen left with the same eased
        // ratio and the new diorama's z, only while the first diorama timer reports started.
        if (m_LastDiorama != null && m_DioramaInitialMoveTime.IsStarted == true)
        {
            // Update old diorama
            m_TempPositions = Vector3.Lerp(m_DioramaEndPosition, m_DioramaPonyRevealContext.DioramaOffscreenLeftPosition, InterpolationAnimation.GetInterpolationRatio(0f, 1f, ratio, InterpolationAnimation.EaseInOutType.Quad));
            m_TempPositions.z = m_TempZ;

            // Update position
            m_LastDiorama.transform.localPosition = m_TempPositions;
        }
    }
}
