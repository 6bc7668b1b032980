using System.Collections.Generic;

/// <summary>
/// A tab of the saddlebag (store, ponies, quests). On load it shows the top bar, whose back button
/// runs the action the opener passed (BACK_ACTION_KEY) or goes to the map, and the bottom bar with the
/// tabs unless the opener restricts it.
/// </summary>
public class SaddlebagTabView : View
{
    #region Constants

    public const string BACK_ACTION_KEY = "BACK_ACTION_KEY";
    public const string PARAM_RESTRICT_BOTTOM_HUD = "RESTRICT_BOTTOM_HUD";

    #endregion

    #region Fields

    protected string m_BackButtonActionKey = FlowConstants.FLOW_ACTION_GO_TO_MAP;

    /// <summary>
    /// The scene's debug switch: a tab run for debugging keeps its debug options.
    /// </summary>
    [UnityEngine.SerializeField]
    protected bool m_IsDebug;

    #endregion

    #region View

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        if (m_Parameters.ContainsKey(BACK_ACTION_KEY))
        {
            m_BackButtonActionKey = m_Parameters[BACK_ACTION_KEY].ToString();
        }

        ShowHUDs(m_Parameters);
    }

    #endregion

    #region Protected Methods

    protected virtual void ShowHUDs(Dictionary<string, object> parameters)
    {
        SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, m_BackButtonActionKey);

        if (!parameters.ContainsKey(PARAM_RESTRICT_BOTTOM_HUD))
        {
            SingletonComponent<BottomHUDController>.Instance.Show(false);
        }
    }

    #endregion
}
