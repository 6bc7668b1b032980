using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level-up confirmation screen. As it opens it buys the next level of the pony asked: in gems
/// for a power level, else in bits, and for nothing when the tutorial forces the power level. The
/// pony is levelled up with its XP carried over and the level-up sequence plays to the new level.
/// Back closes it.
/// </summary>
public class LevelUpConfirmationView : PopupView
{
    #region Constants
    public const string PONY_TO_LEVEL_KEY = "PonyToLevel";
    public const string IS_POWERUP_LEVEL_KEY = "IsPowerupLevel";
    public const string FORCE_POWER_LEVEL_KEY = "ForcePowerLevel";
    #endregion

    #region SerializedVariables
    [SerializeField]
    private LevelUpSequenceContext m_LevelUpSequence;
    #endregion

    #region NonSerializedVariables
    private ePocketPonyId m_PonyId;
    #endregion

    #region CustomMethods

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        m_PonyId = (ePocketPonyId)m_Parameters[PONY_TO_LEVEL_KEY].ToString();

        if (!m_Parameters.ContainsKey(FORCE_POWER_LEVEL_KEY))
        {
            if (m_Parameters.ContainsKey(IS_POWERUP_LEVEL_KEY))
            {
                int cost = PocketPonyLevellingManager.Instance.GetCostToLevelUp(m_PonyId, typeof(GemCurrency));
                SingletonComponent<TopHUDController>.Instance.GemUIController.SpendCurrency((string)m_PonyId, cost, 1, true);
            }
            else
            {
                int cost = PocketPonyLevellingManager.Instance.GetCostToLevelUp(m_PonyId, typeof(BitCurrency));
                SingletonComponent<TopHUDController>.Instance.BitUIController.SpendCurrency((string)m_PonyId, cost, 1, true);
            }
        }

        PocketPonyLevellingManager.Instance.LevelUpPocketPony(m_PonyId, true);
    }

    /// <summary>
    /// The sequence starts once the screen is up, on the level the pony has reached.
    /// </summary>
    protected override void OnPopupViewOpened()
    {
        base.OnPopupViewOpened();

        m_LevelUpSequence.NextLevel = PocketPonyProgressionManager.Instance.GetPonyProgression(m_PonyId).Level;
        m_LevelUpSequence.SetCurrentState(eLevelUpSequenceStateId.WHITE_OUT_STATE);
    }

    #endregion
}
