/// <summary>
/// Registers custom notifcation action types.
/// </summary>
public enum UNUserNotificationAction { UNNotificationActionOptionAuthenticationRequired = 0, UNNotificationActionOptionDestructive = 1, UNNotificationActionOptionForeground = 2 }
