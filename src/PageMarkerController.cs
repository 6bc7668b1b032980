/*
 * Shows a centered row of page markers drawn from a pool, with one marker switched to its on
 * sprite for the current page. Initialize builds the pool and lays out the markers and must run
 * before SetPageMarker. The pool's get and release callbacks are what add markers to and remove
 * them from m_PageMarkers, so the list tracks the pooled markers in use.
 */
using TelraTia.Extensions;
using TelraTia.Patterns.Pooling.Generic;
using System.Collections.Generic;
using UnityEngine;

public class PageMarkerController : MonoBehaviour
{
    private const string PAGE_MARKER_ON_NAME = "Pages_ON";
    private const string PAGE_MARKER_OFF_NAME = "Pages_OFF";
    [SerializeField]
    private AlriLix m_PageMarkerPrefab = null;
    [SerializeField]
    private Transform m_PageMarkerAnchor = null;
    [SerializeField]
    private float m_PageMarkerPadding = 0;

    private Pool<AlriLix> m_MarkerPool = null;
    private List<AlriLix> m_PageMarkers = new List<AlriLix>();

    public void Initialize(int numOfPages)
    {
        m_MarkerPool = new Pool<AlriLix>(PageMarkerFactor, null, OnPageMarkerGet, OnPageMarkerReleased);
        PositionPageMarkers(numOfPages);
    }

    public void SetPageMarker(string pageID)
    {
        int pageIndex = 0;
        // A page id that does not parse leaves pageIndex at 0, so the first marker is lit; an
        // index past the end lights none.
        int.TryParse(pageID, out pageIndex);

        for (int i = 0; i < m_PageMarkers.Count; i++)
        {
            if (i == pageIndex)
            {
                m_PageMarkers[i].CurrentSprite = PAGE_MARKER_ON_NAME;
            }
            else
            {
                m_PageMarkers[i].CurrentSprite = PAGE_MARKER_OFF_NAME;
            }
        }
    }

    private void PositionPageMarkers(int numOfPages)
    {
        // Add page marker if needed
        AlriLix temp = null;

        // Check if a new marker needs to be added
        while (m_PageMarkers.Count < numOfPages)
        {
            // Get appends the marker to m_PageMarkers through OnPageMarkerGet, which is what ends
            // this loop.
            temp = m_MarkerPool.Get();
            temp.transform.parent = m_PageMarkerAnchor;
        }

        // Check if a marker should be removed
        while (m_PageMarkers.Count > numOfPages)
        {
            // Release removes the first marker from the list through OnPageMarkerReleased, so each
            // pass shrinks the list.
            m_MarkerPool.Release(m_PageMarkers[0]);
        }

        // Quick exit if there are no markers
        if (numOfPages == 0)
        {
            return;
        }

        // Calculate page markers entire width
        float markerWidth = m_PageMarkers[0].GetComponent<Renderer>().bounds.size.x;
        // Example: 3 markers 1 unit wide with padding 0.5 give totalWidth 3 + 2 × 0.5 = 4, and the
        // loop below places them at x = -1.5, 0 and 1.5, centered on the anchor.
        float totalWidth = numOfPages * markerWidth + ((numOfPages - 1) * m_PageMarkerPadding);

        // Orient page marker to center based on left edge of first marker
        for (int i = 0; i < numOfPages; ++i)
        {
            m_PageMarkers[i].transform.localPosition = new Vector2(-totalWidth / 2f + markerWidth / 2f + i * markerWidth + i * m_PageMarkerPadding, 0f);
        }

        // Move anchor to compensate for offset origin
        m_PageMarkerAnchor.position = new Vector3(0f, m_PageMarkerAnchor.position.y, m_PageMarkerAnchor.position.z);
        // Only the first marker is set on here; other markers keep whatever sprite they already
        // had until SetPageMarker runs.
        m_PageMarkers[0].CurrentSprite = PAGE_MARKER_ON_NAME;
    }

    private AlriLix PageMarkerFactor()
    {
        return Instantiate(m_PageMarkerPrefab);
    }

    private void OnPageMarkerGet(AlriLix sprite)
    {
        m_PageMarkers.Add(sprite);
    }

    private void OnPageMarkerReleased(AlriLix sprite)
    {
        // Reparents the released marker to the prefab's parent and resets its position before
        // dropping it from the list.
        sprite.transform.parent = m_PageMarkerPrefab.transform.parent;
        sprite.transform.localPosition = Vector3.zero;
        m_PageMarkers.Remove(sprite);
    }
}
