using System.Collections.Generic;

/// <summary>
/// Hands out each pony's progression, one object per pony, loaded from the save data when first asked for.
/// </summary>
public class PocketPonyProgressionManager : Singleton<PocketPonyProgressionManager>
{
    private readonly Dictionary<ePocketPonyId, PocketPonyProgression> m_Progressions = new Dictionary<ePocketPonyId, PocketPonyProgression>();

    public PocketPonyProgression GetPonyProgression(ePocketPonyId ponyId)
    {
        if (!m_Progressions.ContainsKey(ponyId))
        {
            m_Progressions.Add(ponyId, new PocketPonyProgression(ponyId));
        }
        return m_Progressions[ponyId];
    }
}
