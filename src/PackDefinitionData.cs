/// <summary>
/// A store pack definition; the names of the pony packs sold in the store.
/// </summary>
public class PackDefinitionData
{
    public const string STARTER_PACK = "STARTER_PACK";
    public const string BOOSTER_PACK = "BOOSTER_PACK";
    public const string MASTER_PACK = "MASTER_PACK";
}
