/*
 * Shifts each listed TextMesh along world x by half the gap between two right edges: one from
 * OverworldUtilities.GetRendererBounds for its GameObject, the other from its own MeshRenderer.
 * Refresh, also on the inspector context menu, runs one pass over the list.
 */
using PocketPonies.Overworld.Utilities;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to center rendered 3d text using its bounds
/// </summary>
public class CenterFonts : MonoBehaviour
{
    [SerializeField]
    private List<TextMesh> m_TextsToCenter = new List<TextMesh>();

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        CenterTextRenderers();
    }

    private void CenterTextRenderers()
    {
        float maxSize = 0f;
        float currSize = 0f;
        Vector3 localpos = Vector3.zero;

        for (int i = 0; i < m_TextsToCenter.Count; ++i)
        {
            localpos = m_TextsToCenter[i].transform.position;
            maxSize = OverworldUtilities.GetRendererBounds(m_TextsToCenter[i].gameObject).max.x;
            currSize = m_TextsToCenter[i].GetComponent<MeshRenderer>().bounds.max.x;
            // A bounds edge at 4 and a text edge at 2 move the text 1 unit right, and equal edges
            // leave it where it is.
            localpos.x = localpos.x + ((maxSize - currSize) / 2);
            m_TextsToCenter[i].transform.position = localpos;
        }
    }
}
