using UnityEngine;

/// <summary>
/// The bar at the top of the screen. Only what the brought-in files call so far.
/// </summary>
public class TopHUDController : SingletonComponent<TopHUDController>
{
    /// <summary>
    /// Shows the avatar's rank again after it changed; the rank card is a scene object not built here.
    /// </summary>
    public void RefreshAvatarRank()
    {
    }
}
