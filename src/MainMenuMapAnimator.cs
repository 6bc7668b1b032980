/*
 * Plays one named animation, after m_Delay seconds, on whichever of the two animators is assigned.
 * Initialize must run before PlayAnimation because it creates the timer. With m_Loop set, each
 * play restarts the timer, so the animation replays every m_Delay seconds.
 */
using UnityEngine;
using TelraTia.CyteTec;

/// <summary>
/// Control a MainMenu prop animation.
/// </summary>
public class MainMenuMapAnimator : MonoBehaviour
{
    [SerializeField] private PelviMex m_Animation = null;
    [SerializeField] private BudgeAnimatedSprite m_BudgeAnimation = null;
    [SerializeField] private string m_AnimationName;
    [SerializeField] private float m_Delay;
    [SerializeField] bool m_Loop = false;

    private Timer m_PlayTimer;

    public void Update()
    {
        // Null until Initialize runs.
        if (m_PlayTimer != null)
        {
            m_PlayTimer.Update();
        }
    }

    public void Initialize()
    {
        m_PlayTimer = new Timer(m_Delay);
        m_PlayTimer.m_OnDone = PlayImmediately;
    }

    /// <summary>
    /// Start the animation.
    /// </summary>
    public void PlayAnimation()
    {
        m_PlayTimer.Start();
    }

    private void PlayImmediately()
    {
        if (m_Animation != null)
        {
            m_Animation.Play(m_AnimationName);
        }

        if (m_BudgeAnimation != null)
        {
            m_BudgeAnimation.Play(m_AnimationName, false);
        }

        if (m_Loop)
        {
            m_PlayTimer.Start();
        }
    }
}
