using System.Collections.Generic;
using TelraTia.PackDefinitionModule;

/// <summary>
/// A store pack definition, which stands for its name; the names of the pony packs sold in the store.
/// </summary>
public class PackDefinitionData
{
    private readonly string m_PackName;

    public PackDefinitionData(string packName)
    {
        m_PackName = packName;
    }

    public static implicit operator string(PackDefinitionData pack)
    {
        return pack.m_PackName;
    }

    public const string STARTER_PACK = "STARTER_PACK";
    public const string BOOSTER_PACK = "BOOSTER_PACK";
    public const string MASTER_PACK = "MASTER_PACK";

    /// <summary>
    /// Adds the ponies a pack unlocks: a character pack of one pony is named after it, else the
    /// pony ids among the pack's items.
    /// </summary>
    public static void GetPonyPackContents(string packName, ref List<ePocketPonyId> ponies)
    {
        Pack pack = Singleton<PackDefinition>.Instance.GetPack(packName);
        List<string> items = pack != null ? pack.Items : new List<string> { packName };
        foreach (ePocketPonyId ponyId in ePocketPonyId.ALL)
        {
            if (items.Contains(ponyId))
            {
                ponies.Add(ponyId);
            }
        }
    }
}
