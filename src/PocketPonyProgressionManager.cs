using System.Collections.Generic;
using System.Linq;
using PocketPonies.Utilities;

/// <summary>
/// Hands out each pony's progression, one object per pony, loaded from the save data when first asked for.
/// Keeps the order the pony shelves show: the ponies of the dioramas in one form (classic or rainbow), the unlocked ones first, the last taken into a challenge foremost, the rest in diorama order.
/// </summary>
public class PocketPonyProgressionManager : Singleton<PocketPonyProgressionManager>
{
    private readonly Dictionary<ePocketPonyId, PocketPonyProgression> m_Progressions = new Dictionary<ePocketPonyId, PocketPonyProgression>();
    private List<ePocketPonyId> m_SortedPonies = new List<ePocketPonyId>();

    /// <summary>
    /// A copy of the order set by the last UpdatePonyOrderList (its holder may reorder it).
    /// </summary>
    public List<ePocketPonyId> SortedPonies
    {
        get { return new List<ePocketPonyId>(m_SortedPonies); }
    }

    public int SortedPonyCount
    {
        get { return m_SortedPonies.Count; }
    }

    public PocketPonyProgression GetPonyProgression(ePocketPonyId ponyId)
    {
        if (!m_Progressions.ContainsKey(ponyId))
        {
            m_Progressions.Add(ponyId, new PocketPonyProgression(ponyId));
        }
        return m_Progressions[ponyId];
    }

    /// <summary>
    /// Orders the ponies of the rainbow or the classic form.
    /// </summary>
    public void UpdatePonyOrderList(bool isRainbow)
    {
        List<ePocketPonyId> ponies = ePocketPonyId.ALL_AVAILABLE.FindAll(pony => ePocketPonyId.ALL_RAINBOW.Contains(pony) == isRainbow);
        m_SortedPonies = ponies.Where(StoreUtilities.IsPonyUnlocked).OrderByDescending(pony => GetPonyProgression(pony).LastEquipped)
            .Concat(ponies.Where(pony => !StoreUtilities.IsPonyUnlocked(pony))).ToList();
    }

    /// <summary>
    /// The unlocked ponies of the order that are fainted, in that order.
    /// </summary>
    public List<PocketPonyProgression> GetFaintedPonies()
    {
        return m_SortedPonies.Where(StoreUtilities.IsPonyUnlocked).Select(GetPonyProgression).Where(progression => progression.IsFatigued).ToList();
    }
}
