using UnityEngine;

/// <summary>
/// Whether the device can reach the internet.
/// </summary>
public class RenmeRio : SingletonComponent<RenmeRio>
{
  public bool IsInternetReachable { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
}
