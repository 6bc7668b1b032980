using UnityEngine;

/// <summary>
/// A sprite animation played by name; it holds the animation playing and whether it loops (no
/// frames are drawn here).
/// </summary>
public class BudgeAnimatedSprite : MonoBehaviour
{
    private string m_CurrentAnimation = string.Empty;
    private bool m_IsLooping = false;

    public void Play(string animationName, bool isLooping)
    {
        m_CurrentAnimation = animationName;
        m_IsLooping = isLooping;
    }
}
