using System.Collections.Generic;
using PocketPonies.MysteryBoxes;

/// <summary>
/// The mystery box opening (MYSTERY_BOX_SEQUENCE), shown over the ponies screen: it runs the box's
/// reveal context for the box the reward manager has set up. "IsSlidingIn" false keeps a box already
/// on screen from sliding in.
/// </summary>
public class MysteryBoxSequenceView : View
{
    #region Constants

    private const string IS_SLIDING_IN_KEY = "IsSlidingIn";

    #endregion

    #region Inspector Variables

    [UnityEngine.SerializeField]
    private MysterBoxRevealContext m_MysterBoxRevealContext;

    #endregion

    #region View Methods

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        bool isSlidingIn = !parameters.ContainsKey(IS_SLIDING_IN_KEY) || (bool)parameters[IS_SLIDING_IN_KEY];
        m_MysterBoxRevealContext.Initialize(SingletonComponent<MysteryBoxRewardManager>.Instance.MysteryBoxPonyData, isSlidingIn);
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        m_MysterBoxRevealContext.StartContext();
    }

    #endregion
}
