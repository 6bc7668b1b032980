/*
 * Lends out screenshot reveal objects from a serialized list. Get returns the first one not marked
 * in use, or null when all are in use. Return unmarks the object, parks it under the pool at local
 * zero and stops its sparkles. Add registers an object once and can mark it in use.
 */
using System.Collections.Generic;
using UnityEngine;

public class DioramaPonyRevealPool : MonoBehaviour
{
    [SerializeField] private List<DioramaPonyRevealReward> m_PonyPool;

    private List<DioramaPonyRevealReward> m_PoniesInUse = new List<DioramaPonyRevealReward>();

    public void Add(DioramaPonyRevealReward pony, bool inUse = false)
    {
        if (!m_PonyPool.Contains(pony))
        {
            m_PonyPool.Add(pony);
        }

        if (inUse)
        {
            m_PoniesInUse.Add(pony);
        }
    }

    public DioramaPonyRevealReward Get()
    {
        for (int i = 0; i < m_PonyPool.Count; i++)
        {
            if (!m_PoniesInUse.Contains(m_PonyPool[i]))
            {
                m_PoniesInUse.Add(m_PonyPool[i]);
                return m_PonyPool[i];
            }
        }

        return null;
    }

    public void Return(DioramaPonyRevealReward pony)
    {
        if(pony != null)
        {
            // Has no effect on the in-use list for an object that was never in it, but that object
            // is still reparented under the pool.
            m_PoniesInUse.Remove(pony);
            pony.transform.parent = transform;
            pony.transform.localPosition = Vector3.zero;
            pony.PonySparkles.Stop();
        }
    }
}
