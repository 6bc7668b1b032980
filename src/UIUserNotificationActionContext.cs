/// <summary>
/// Registers custom notification action.
/// </summary>
public enum UIUserNotificationActionContext { UIUserNotificationActionContextDefault = 0, UIUserNotificationActionContextMinimal = 1 }
