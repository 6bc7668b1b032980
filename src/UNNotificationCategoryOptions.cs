/// <summary>
/// Registers custom notification category option.
/// </summary>
public enum UNNotificationCategoryOptions { UNNotificationCategoryOptionNone = 0, UNNotificationCategoryOptionCustomDismissAction = 1, UNNotificationCategoryOptionAllowInCarPlay = 2 }
