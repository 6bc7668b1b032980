/// <summary>
/// A component that native popups report their pressed button to (Utils.ShowNativePopup).
/// </summary>
public interface INativePopupListener
{
}
