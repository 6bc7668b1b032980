using System;
using UnityEngine;

/// <summary>
/// The Swrve service (remote A/B groups and resources). It is not rebuilt here: nothing starts it,
/// so m_OnSwrveInitialized is never raised and the managers keep the groups read at start.
/// </summary>
public class SwrveComponent : MonoBehaviour
{
    /// <summary>
    /// Raised once Swrve has delivered its resources.
    /// </summary>
    public static Action m_OnSwrveInitialized;
}
