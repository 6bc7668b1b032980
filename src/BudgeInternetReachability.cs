using UnityEngine;

/// <summary>
/// Whether the device can reach the internet now (the platform's reachability).
/// </summary>
public class BudgeInternetReachability : Singleton<BudgeInternetReachability>
{
    private event System.Action<bool> m_OnReachabilityChanged;

    public bool IsInternetReachable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    /// <summary>
    /// The callback is told, with the new answer, when the device's reachability changes (the platform
    /// tells of a change; this machine tells of none).
    /// </summary>
    public void RegisterCallback(System.Action<bool> callback)
    {
        m_OnReachabilityChanged += callback;
    }

    public void UnRegisterCallback(System.Action<bool> callback)
    {
        m_OnReachabilityChanged -= callback;
    }
}
