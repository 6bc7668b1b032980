using System.Collections.Generic;
using PocketPonies.MysteryBoxes;

/// <summary>
/// The mystery box opening (MYSTERY_BOX_SEQUENCE), shown over the ponies screen: it runs the box's
/// reveal context for the box the reward manager has set up. "IsSlidingIn" false keeps a box already
/// on screen from sliding in. A pony given by its id (a quest's reward) comes without a box, unless it
/// is the pony bought (whose box the purchase gave).
/// </summary>
public class MysteryBoxSequenceView : View
{
    #region Constants

    private const string IS_SLIDING_IN_KEY = "IsSlidingIn";
    private const string PONY_ID_KEY = "PonyId";

    #endregion

    #region Inspector Variables

    [UnityEngine.SerializeField]
    private MysterBoxRevealContext m_MysterBoxRevealContext;

    #endregion

    #region View Methods

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        PocketPonyData ponyData = SingletonComponent<MysteryBoxRewardManager>.Instance.MysteryBoxPonyData;
        bool hasBox = !parameters.ContainsKey(PONY_ID_KEY) || SaveManager.Instance.PurchasedPony == (string)ponyData.PonyId;
        bool isSlidingIn = !parameters.ContainsKey(IS_SLIDING_IN_KEY) || (bool)parameters[IS_SLIDING_IN_KEY];
        m_MysterBoxRevealContext.Initialize(ponyData, hasBox, isSlidingIn);
    }

    protected override void StartOpeningSequence()
    {
        // The explode state hides the screen with a wipe before it RELOADs the sequence for the next box: the screen
        // shows again as the view opens.
        SingletonComponent<SceneTransitionManager>.Instance.ShowScreen(base.StartOpeningSequence);
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        m_MysterBoxRevealContext.StartContext();
    }

    #endregion
}
