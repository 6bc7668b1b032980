using System;

/// <summary>
/// The bar at the bottom of the saddlebag and map screens (the tabs). It is a scene object not built
/// here: showing and hiding it call back at once.
/// </summary>
public class BottomHUDController : SingletonComponent<BottomHUDController>
{
    #region Public Methods

    public void Show(bool inState, Action onDone = null)
    {
        if (onDone != null)
        {
            onDone();
        }
    }

    public void Hide(bool inState = false, Action onDone = null)
    {
        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Puts the bar back in front of the views after a popup came or went; here nothing is drawn, so the order stays.
    /// </summary>
    public void RefreshDepth()
    {
    }

    #endregion
}
