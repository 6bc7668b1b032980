/// <summary>
/// A step of the level-up sequence; its id comes from the serialized field. The context tells it when
/// the screen is white (SwapVisuals) and when the white has cleared (OnWhiteFadeOutDone).
/// </summary>
public class LevelUpSequenceState : State
{
    [TypeSafeEnum(typeof(eLevelUpSequenceStateId))]
    public string m_LevelUpSequenceStateId;

    protected LevelUpSequenceContext m_LevelUpSequenceContext;

    protected virtual void Awake()
    {
        StateId = m_LevelUpSequenceStateId;
    }

    public override void AssignContext(Context context)
    {
        base.AssignContext(context);
        m_LevelUpSequenceContext = context as LevelUpSequenceContext;
    }

    /// <summary>
    /// Prepares the state once, when its context starts.
    /// </summary>
    public virtual void InitializeState()
    {
    }

    public virtual void SwapVisuals()
    {
    }

    public virtual void OnWhiteFadeOutDone()
    {
    }
}
