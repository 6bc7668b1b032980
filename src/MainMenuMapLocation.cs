using System;
using UnityEngine;

/// <summary>
/// A location of the main menu map. Locations are revealed once each, in map order (the start area,
/// order 0, by the map tour), when the player has completed enough levels; SaveManager's
/// UnlockedMapLocation counts the locations revealed.
/// </summary>
public class MainMenuMapLocation : MonoBehaviour
{
    [SerializeField] private int m_MapOrder = 0;
    [SerializeField] private int m_RequiredCompletedLevels = 0;
    [SerializeField] private TimelineAnimationStarter m_RevealTimeline = null;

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
