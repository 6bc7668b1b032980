/*
 * Runs a show/hide lifecycle for a loading overlay. Show stores the flow parameters, queues the
 * caller's callback, activates the object, marks it busy and starts the show sequence. Hide queues
 * its callback, marks busy and starts the hide sequence. The base sequences finish synchronously:
 * OnShown and OnHidden clear the busy flag and fire the queued callbacks once. Subclasses override
 * the Start*Sequence methods to play animations, and later reach OnShown or OnHidden through the
 * On*SequenceStarted chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    protected bool m_DestroyOnHidden;
    /// <summary>
    /// Multicast callbacks built up with +=, so several callers waiting on the same show or hide
    /// each run once when it completes; the field is cleared before invoking.
    /// </summary>
    protected Action m_ShowDelegate;
    protected Action m_HideDelegate;
    protected bool m_IsBusy;

    protected Dictionary<string, object> m_FlowParameters;

    [SerializeField]
    protected bool m_DeactivateAfterLoading = true;

    // ################################################################################
    #region Properties
    public bool DestroyOnHidden
    {
        get { return this.m_DestroyOnHidden;}
    }

    public virtual bool IsBusy
    {
        get { return this.m_IsBusy; }
        set { this.m_IsBusy = value; }
    }
    #endregion // Properties
    // ################################################################################

    // ################################################################################
    #region Messages
    protected virtual void Awake() {}

    /// <summary>
    /// Dropping the queued callbacks means a destroyed screen holds no references to them and
    /// cannot invoke them later.
    /// </summary>
    protected virtual void OnDestroy()
    {
        this.m_ShowDelegate = null;
        this.m_HideDelegate = null;
    }
    #endregion // Messages
    // ################################################################################

    // ################################################################################
    #region Public
    public virtual void Show(Action show = null, Dictionary<string, object> flowParameters = null)
    {
        this.m_FlowParameters = flowParameters;
        this.m_ShowDelegate += show;
        // The object is activated before the sequence starts, so an overriding sequence runs on an
        // active object.
        gameObject.SetActive(true);
        this.IsBusy = true;
        this.StartShowSequence();
    }


    public virtual void Hide(Action hide = null)
    {
        this.m_HideDelegate += hide;
        this.IsBusy = true;
        this.StartHideSequence();
    }
    #endregion // Public
    // ################################################################################

    // ################################################################################
    #region Protected
    /// <summary>
    /// Starts the show sequence, override if your loading screen has any in-animations
    /// </summary>
    protected virtual void StartShowSequence()
    {
        this.OnShowSequenceStarted();
    }

    protected virtual void OnShowSequenceStarted()
    {
        this.OnShown();
    }


    /// <summary>
    /// Starts the hide sequence, override if your loading screen has any out-animations
    /// </summary>
    protected virtual void StartHideSequence()
    {
        this.OnHidingSequenceStarted();
    }

    protected virtual void OnHidingSequenceStarted()
    {
        this.OnHidden();
    }

    protected virtual void OnShown()
    {
        // Busy is cleared before the show callbacks run, so callbacks that check IsBusy see the
        // screen as ready.
        this.m_IsBusy = false;
        if (this.m_ShowDelegate != null)
        {
            // The delegate is copied and cleared before invoking, so a callback that calls Show
            // again queues into a fresh delegate and is not wiped or re-run by this call.
            Action show = this.m_ShowDelegate;
            this.m_ShowDelegate = null;
            show();
        }
    }

    protected virtual void OnHidden()
    {
        if (this.m_HideDelegate != null)
        {
            Action hide = this.m_HideDelegate;
            this.m_HideDelegate = null;
            hide();
        }

        // Unlike OnShown, busy is cleared only after the hide callbacks, so they still see IsBusy
        // as true.
        this.m_IsBusy = false;

        // Deactivation and destruction come after the callbacks, so the callbacks run while the
        // object is still active.
        if (this.m_DeactivateAfterLoading)
        {
            gameObject.SetActive(false);
        }

        if (this.m_DestroyOnHidden)
        {
            this.DestroyLoadingScreen();
        }
    }

    protected virtual void DestroyLoadingScreen()
    {
        Destroy(gameObject);
    }
    #endregion // Protected
    // ################################################################################
}
