/// <summary>
/// Registers custom notification mode.
/// </summary>
public enum UIUserNotificationActivationMode { UIUserNotificationActivationModeForeground = 0, UIUserNotificationActivationModeBackground = 1 }
