using System;

/// <summary>
/// TopHUDController.Show with a callback told whether the bar is hidden once it is shown. An extension, not a
/// member: the compiler looks at it only when no Show of the bar fits, so a plain null callback still finds the
/// bar's own Show(…, Action) instead of being ambiguous between the two.
/// </summary>
public static class TopHUDControllerExtensions
{
    public static void Show(this TopHUDController hud, bool inState, TopHUDBackButton.eState eState, string backAction, Action<bool> onShown)
    {
        hud.Show(inState, eState, backAction, () => onShown(false));
    }
}
