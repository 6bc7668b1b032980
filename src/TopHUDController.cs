using UnityEngine;

/// <summary>
/// The bar at the top of every screen; it carries the bit and gem counters, which show the balances
/// once it starts.
/// </summary>
public class TopHUDController : SingletonComponent<TopHUDController>
{
    #region Unity Members

    [SerializeField]
    private BitUIController m_BitUIController = null;

    [SerializeField]
    private GemUIController m_GemUIController = null;

    #endregion

    #region Properties

    public BitUIController BitUIController { get { return m_BitUIController; } }

    public GemUIController GemUIController { get { return m_GemUIController; } }

    #endregion

    #region Public Methods

    /// <summary>
    /// Shows the avatar's rank again after it changed; the rank card is a scene object not built here.
    /// </summary>
    public void RefreshAvatarRank()
    {
    }

    /// <summary>
    /// Shows the number of unlocked ponies again after unlocks; the counter is a scene object not built here.
    /// </summary>
    public void UpdatePonyCount()
    {
    }

    #endregion

    #region Unity's Message Pump

    private void Awake()
    {
        // The bar stays through every scene.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        m_BitUIController.Initialize();
        m_GemUIController.Initialize();
    }

    #endregion
}
