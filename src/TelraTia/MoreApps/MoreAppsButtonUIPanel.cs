namespace TelraTia.MoreApps
{
    /// <summary>
    /// The panel the more apps button slides in and out with.
    /// </summary>
    public class MoreAppsButtonUIPanel : UIPanel
    {
    }
}
