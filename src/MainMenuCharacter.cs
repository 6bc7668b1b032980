using UnityEngine;
using PocketPonies.Overworld;
using TelraTia.CyteTec;

/// <summary>
/// Controller for character visuals.
/// </summary>
public class MainMenuCharacter : MonoBehaviour
{

    /// <summary>
    /// Not used; any movement at all switches to the trot animation.
    /// </summary>
    private const float RUN_SPEED_PERCENTAGE = 0.0f;
    private const string IDLE_ANIMATION_NAME = "idle";
    private const string RUN_ANIMATION_NAME = "trot";

    [SerializeField] private Flipper m_CharacterFlipper = null;

    private PelviMex m_CurrentCharacterAnimation;
    private Vector3 m_PreviousPosition = Vector3.zero;
    private string m_AvatarPrefix = string.Empty;

    private float m_CurrentSpeed = 0.0f;
    private string m_CurrentAnimationName = string.Empty;

    // Update is called once per frame
    private void Update()
    {
        // Speed is distance moved since last frame, so the character trots only while the
        // transition moves it.
        m_CurrentSpeed = Mathf.Abs(Vector3.Magnitude(m_PreviousPosition - gameObject.transform.position));
        m_PreviousPosition = gameObject.transform.position;
        UpdateAnimations();
    }

    /// <summary>
    /// Init any local properties that need setting once the character controller is active
    /// </summary>
    public void Init()
    {
        m_PreviousPosition = gameObject.transform.position; //Initialize position. This is needed to avoid the characters shooting out to side if a transition starts before they are "warmed-up"
    }

    public void UpdateCharacter(string avatarID, PelviMex charAnim)
    {
        m_CurrentCharacterAnimation = charAnim;

        // Throws if the id is not in the character dictionary.
        m_AvatarPrefix = OverworldCharacterDictionary.data[avatarID].m_AnimationPrefix;
        m_CharacterFlipper.Refresh();
    }

    public void UpdateFacingDirection(bool isFacingLeft)
    {
        if (m_CharacterFlipper != null)
        {
            if(isFacingLeft)
            {
                m_CharacterFlipper.FlipToOriginal();
            }
            else
            {
                m_CharacterFlipper.FlipToReverse();
            }
        }
    }

    private void UpdateAnimations()
    {
        if (m_CurrentSpeed > 0)
        {
            m_CurrentAnimationName = m_AvatarPrefix + RUN_ANIMATION_NAME;
        }
        else
        {
            m_CurrentAnimationName = m_AvatarPrefix + IDLE_ANIMATION_NAME;
        }

        // Plays only animations the animator has and only when the name changes, so a running clip
        // is not restarted every frame.
        if (m_CurrentCharacterAnimation != null && m_CurrentCharacterAnimation.HasAnimation(m_CurrentAnimationName) && m_CurrentCharacterAnimation.CurrentAnimation != m_CurrentAnimationName)
        {
            m_CurrentCharacterAnimation.Play(m_CurrentAnimationName);
        }
    }
}
