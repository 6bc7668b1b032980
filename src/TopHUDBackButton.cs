using UnityEngine;

/// <summary>
/// The top bar's back button; its state picks the sprite it shows.
/// </summary>
public class TopHUDBackButton : MonoBehaviour
{
    /// <summary>
    /// Back to the previous screen, or home to the map.
    /// </summary>
    public enum eState
    {
        Back,
        Home
    }
}
