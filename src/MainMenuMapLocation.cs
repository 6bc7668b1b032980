using System;
using PocketPonies.Overworld;
using UnityEngine;

/// <summary>
/// A location of the main menu map. Locations are revealed once each, in map order (the start area,
/// order 0, by the map tour), when the player has completed enough levels; SaveManager's
/// UnlockedMapLocation counts the locations revealed. The map tour scrolls to each location in turn and
/// shows a navigation icon on it.
/// </summary>
public class MainMenuMapLocation : MonoBehaviour
{
    [SerializeField] private int m_MapOrder = 0;
    [SerializeField] private int m_RequiredCompletedLevels = 0;
    [SerializeField] private TimelineAnimationStarter m_RevealTimeline = null;
    [SerializeField] private Transform m_ScrollToTarget = null;
    [SerializeField] private Transform m_IconAnchor = null;
    [SerializeField] private float m_IconFadeTime = 0.3f;

    /// <summary>
    /// Where the map camera goes to show the location.
    /// </summary>
    public Vector3 ScrollToTarget { get { return m_ScrollToTarget.position; } }

    /// <summary>
    /// The navigation icon shown on the location, while there is one.
    /// </summary>
    public HintIcon NavHint { get; private set; }

    /// <summary>
    /// Shows a navigation icon on the location, one that stays there (isStationary) or follows the player.
    /// </summary>
    public void SetIcon(NavigationHintIconController navigationHintController, bool isStationary)
    {
        NavHint = navigationHintController.SetIconForTransform(m_IconAnchor, HintIcon.eNavHintIconTypes.CHALLENGE,
            isStationary ? HintIcon.eNavHintIconBehaviourType.STATIONARY : HintIcon.eNavHintIconBehaviourType.FOLLOW, null);
    }

    /// <summary>
    /// Fades the location's icon out and hides it (at once when it shows none), then calls onDone.
    /// </summary>
    public void HideIcon(Action onDone)
    {
        HintIcon icon = NavHint;
        NavHint = null;
        Action onHidden = delegate
        {
            if (onDone != null)
            {
                onDone();
            }
        };

        if (icon == null)
        {
            onHidden();
            return;
        }

        icon.FadeIcon(m_IconFadeTime, 0f, delegate
        {
            icon.gameObject.SetActive(false);
            onHidden();
        });
    }

    /// <summary>
    /// Plays this location's reveal when it is the next one to reveal and is unlocked, and calls
    /// onRevealDone once it has played; false (nothing started) otherwise.
    /// </summary>
    public bool TryStartReveal(Action onRevealDone)
    {
        if (SaveManager.Instance.UnlockedMapLocation != m_MapOrder || Singleton<AvatarProgression>.Instance.NumCompletedLevels < m_RequiredCompletedLevels)
        {
            return false;
        }

        m_RevealTimeline.Play(() =>
        {
            SaveManager.Instance.UnlockedMapLocation = m_MapOrder + 1;

            if (onRevealDone != null)
            {
                onRevealDone();
            }
        });

        return true;
    }
}
