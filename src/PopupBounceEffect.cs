/*
 * Animates a popup's opening and closing with scale bounces, timeline fades and sound effects, and
 * reports when the first and last bounce of each phase finish. OnViewLoaded disables child
 * animators, primes the fade-in, creates the fade-out delay timer, and prunes and initializes the
 * bounce lists. The opening and closing sequences start those bounces. Update drives one shared
 * fade clock and ticks the delay timer that starts the fade-out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupBounceEffect : ViewComponent
{
    private const float BACKGROUND_FADE_IN_TIME = 0.25f;

    [SerializeField]
    private Transform m_Root;

    [SerializeField]
    private TimelineAssetFade m_AssetFadeIn;

    [SerializeField]
    private TimelineAssetFade m_AssetFadeOut;

    [SerializeField]
    private float m_FadeOutDelayTime;

    [SerializeField]
    private AudioClip m_BouncingInSFX;

    [SerializeField]
    private AudioClip m_BouncingOutSFX;

    [SerializeField]
    [Header("In / Out")]
    private List<BouncyScale> m_BounceIn = new List<BouncyScale>();

    [SerializeField]
    private List<BouncyScale> m_BounceOut = new List<BouncyScale>();

    /// <summary>
    /// Stays null when m_Root has no animators, which is why the opening sequence checks it.
    /// </summary>
    private List<Animator> m_Animators;

    private bool m_FadeInStarted;
    private bool m_FadeOutStarted;

    private Timer m_FadeOutDelay;

    /// <summary>
    /// Seconds into the running fade, or -1 while no fade runs; fade-in and fade-out share this one
    /// clock.
    /// </summary>
    private float m_FadeTime = -1f;

    private Action m_OnFirstBounceInDone;
    private Action m_OnLastBounceInDone;
    private Action m_OnFirstBounceOutDone;
    private Action m_OnLastBounceOutDone;

    /// <summary>
    /// The events write to private delegate fields so this class can pass those fields into
    /// StartBounce and invoke them directly.
    /// </summary>
    public event Action OnFirstBounceInDone
    {
        add
        {
            m_OnFirstBounceInDone += value;
        }
        remove
        {
            m_OnFirstBounceInDone -= value;
        }
    }

    public event Action OnLastBounceInDone
    {
        add
        {
            m_OnLastBounceInDone += value;
        }
        remove
        {
            m_OnLastBounceInDone -= value;
        }
    }

    public event Action OnFirstBounceOutDone
    {
        add
        {
            m_OnFirstBounceOutDone += value;
        }
        remove
        {
            m_OnFirstBounceOutDone -= value;
        }
    }

    public event Action OnLastBounceOutDone
    {
        add
        {
            m_OnLastBounceOutDone += value;
        }
        remove
        {
            m_OnLastBounceOutDone -= value;
        }
    }

    protected virtual void Update()
    {
        if(m_FadeTime >= 0)
        {
            m_FadeTime += Time.deltaTime;

            if(m_FadeInStarted)
            {
                m_AssetFadeIn.OnTimelineUpdated(m_FadeTime);
            }

            if(m_FadeOutStarted)
            {
                m_AssetFadeOut.OnTimelineUpdated(m_FadeTime);
            }

            // && binds tighter than ||, so the clock resets as soon as whichever active fade
            // reaches its last frame time, and both flags are cleared.
            if(m_FadeInStarted && m_FadeTime >= m_AssetFadeIn.LastFrameTime
                || m_FadeOutStarted && m_FadeTime >= m_AssetFadeOut.LastFrameTime)
            {
                m_FadeInStarted = false;
                m_FadeOutStarted = false;
                m_FadeTime = -1f;
            }
        }

        if(m_FadeOutDelay != null)
        {
            m_FadeOutDelay.Update();
        }
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        var animators = m_Root.GetComponentsInChildren<Animator>();

        if(animators.Length > 0)
        {
            m_Animators = new List<Animator>(animators);

            foreach(var animator in m_Animators)
            {
                animator.enabled = false;
            }
        }

        if(m_AssetFadeIn != null)
        {
            m_AssetFadeIn.SetTimeFrame(BACKGROUND_FADE_IN_TIME, 0f);
            m_AssetFadeIn.OnTimelineStarted();
        }

        // A fresh timer on each load; StartClosingSequence subscribes FadeOut to it, so the
        // fade-out begins after m_FadeOutDelayTime.
        m_FadeOutDelay = new Timer(m_FadeOutDelayTime, false);

        // Entries without a target are dropped before any Initialize or StartBounce call, and the
        // first and last bounce are picked from the pruned lists.
        m_BounceIn.RemoveAll(x => x.ItemToScale == null);
        m_BounceOut.RemoveAll(x => x.ItemToScale == null);

        for (int i = 0; i < m_BounceOut.Count; i++)
        {
            m_BounceOut[i].Initialize(true);
        }

        for (int i = 0; i < m_BounceIn.Count; i++)
        {
            m_BounceIn[i].Initialize(true);
        }
    }

    public override void StartOpeningSequence()
    {
        base.StartOpeningSequence();

        if(m_Animators != null)
        {
            foreach(var animator in m_Animators)
            {
                animator.enabled = true;
            }
        }

        if(m_AssetFadeIn != null)
        {
            m_FadeInStarted = true;
            m_FadeTime = 0f;
        }

        if(m_BouncingInSFX != null)
        {
            AudioManager.Instance.PlaySFX(m_BouncingInSFX);
        }

        // A single bounce reports through OnSingleBounceInDone, so both the first and the last
        // subscribers are notified.
        if(m_BounceIn.Count == 1)
        {
            m_BounceIn[0].StartBounce(OnSingleBounceInDone, null);
        }
        else if(m_BounceIn.Count > 1)
        {
            // Delegates are immutable, so only the subscribers present at this moment are passed;
            // handlers added after the opening starts are not called by these bounces.
            m_BounceIn[0].StartBounce(m_OnFirstBounceInDone, null);
            m_BounceIn[m_BounceIn.Count - 1].StartBounce(m_OnLastBounceInDone, null);

            for(int i = 1; i < m_BounceIn.Count - 1; ++i)
            {
                m_BounceIn[i].StartBounce(null, null);
            }
        }
        else
        {
            // With no bounces, both done notifications fire at once, inside this call.
            OnSingleBounceInDone();
        }
    }

    public override void StartClosingSequence()
    {
        base.StartClosingSequence();

        if(m_BouncingOutSFX != null)
        {
            AudioManager.Instance.PlaySFX(m_BouncingOutSFX);
        }

        if(m_AssetFadeOut != null)
        {
            m_FadeOutDelay.m_OnDone += FadeOut;
            m_FadeOutDelay.Start();
        }

        // Closing splits m_BounceOut the same way: one entry, several entries or none.
        if(m_BounceOut.Count == 1)
        {
            m_BounceOut[0].StartBounce(OnSingleBounceOutDone, null);
        }
        else if(m_BounceOut.Count > 1)
        {
            m_BounceOut[0].StartBounce(m_OnFirstBounceOutDone, null);
            m_BounceOut[m_BounceOut.Count - 1].StartBounce(m_OnLastBounceOutDone, null);

            for(int i = 1; i < m_BounceOut.Count - 1; ++i)
            {
                m_BounceOut[i].StartBounce(null, null);
            }
        }
        else
        {
            OnSingleBounceOutDone();
        }
    }

    private void OnSingleBounceInDone()
    {
        if (m_OnFirstBounceInDone != null)
        {
            m_OnFirstBounceInDone();
        }

        if (m_OnLastBounceInDone != null)
        {
            m_OnLastBounceInDone();
        }
    }

    private void OnSingleBounceOutDone()
    {
        if (m_OnFirstBounceOutDone != null)
        {
            m_OnFirstBounceOutDone();
        }

        if (m_OnLastBounceOutDone != null)
        {
            m_OnLastBounceOutDone();
        }
    }

    private void FadeOut()
    {
        if(m_AssetFadeOut != null)
        {
            // The fade-out uses the same 0.25 second constant as the fade-in and restarts the
            // shared clock at 0.
            m_AssetFadeOut.SetTimeFrame(BACKGROUND_FADE_IN_TIME, 0f);
            m_AssetFadeOut.OnTimelineStarted();

            m_FadeTime = 0f;
            m_FadeOutStarted = true;
        }
    }

}
