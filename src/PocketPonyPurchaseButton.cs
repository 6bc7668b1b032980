using TelraTia.StoreFront;

/// <summary>
/// The buy button of a locked pony: its store product is the pony's pack (named after the pony).
/// </summary>
public class PocketPonyPurchaseButton : StorePackController
{
    public void Initialize(ePocketPonyId ponyId)
    {
        PackName = ponyId;
        UpdatePackVisual();
    }
}
