using System.Collections.Generic;
using PocketPonies.Utilities;
using TMPro;
using UnityEngine;

/// <summary>
/// The level-up sequence of a pony, its states under it: a white-out fades white layers over the
/// screen, the current state swaps its visuals to the new level (NextLevel) while all is white, then
/// the white fades away.
/// </summary>
public class LevelUpSequenceContext : Context
{
    [SerializeField]
    private float m_WhiteFadeTime = 0.3f;

    [SerializeField]
    private TextMeshPro m_LevelNumber;

    [SerializeField]
    private BouncyScale m_LevelUpBouncyScale;

    [SerializeField]
    private ShakeTransform m_LevelUpShake;

    public int NextLevel { get; set; }

    public TextMeshPro LevelNumber { get { return m_LevelNumber; } }

    public BouncyScale LevelUpBouncyScale { get { return m_LevelUpBouncyScale; } }

    public ShakeTransform LevelUpShake { get { return m_LevelUpShake; } }

    protected override void Awake()
    {
        base.Awake();

        foreach (LevelUpSequenceState state in GetComponentsInChildren<LevelUpSequenceState>(true))
        {
            state.AssignContext(this);
            state.InitializeState();
        }
    }

    /// <summary>
    /// Fades the white layers in; the current state swaps its visuals, then they fade out and the
    /// state is told.
    /// </summary>
    public void WhiteOut(List<Renderer> whiteLayers)
    {
        FadeUtilities.SetRendererAlpha(whiteLayers, 0f);
        StartCoroutine(FadeUtilities.FadeRenderer(whiteLayers, 1f, m_WhiteFadeTime, () =>
        {
            LevelUpSequenceState state = m_CurrentState as LevelUpSequenceState;
            state.SwapVisuals();
            StartCoroutine(FadeUtilities.FadeRenderer(whiteLayers, 0f, m_WhiteFadeTime, state.OnWhiteFadeOutDone));
        }));
    }
}
