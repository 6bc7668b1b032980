using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path through the map drawn as one Bézier curve over its control points; its points along the curve
/// (m_Resolution of them) are worked out once, ahead of the tour that follows it.
/// </summary>
public class BezierPath : MonoBehaviour
{
    [SerializeField]
    private List<Transform> m_ControlPoints = new List<Transform>();

    [SerializeField]
    private int m_Resolution = 32;

    private readonly List<Vector3> m_Points = new List<Vector3>();

    public void PreCalculatePoints()
    {
        m_Points.Clear();
        for (int i = 0; i <= m_Resolution; i++)
        {
            m_Points.Add(GetPoint((float)i / m_Resolution));
        }
    }

    /// <summary>
    /// The point of the curve at t (0 to 1), by De Casteljau's construction.
    /// </summary>
    private Vector3 GetPoint(float t)
    {
        List<Vector3> points = m_ControlPoints.ConvertAll(point => point.position);
        for (int count = points.Count - 1; count > 0; count--)
        {
            for (int i = 0; i < count; i++)
            {
                points[i] = Vector3.Lerp(points[i], points[i + 1], t);
            }
        }
        return points.Count > 0 ? points[0] : Vector3.zero;
    }
}
