using UnityEngine;

/// <summary>
/// Whether the device can reach the internet now (the platform's reachability).
/// </summary>
public class BudgeInternetReachability : Singleton<BudgeInternetReachability>
{
    public bool IsInternetReachable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }
}
