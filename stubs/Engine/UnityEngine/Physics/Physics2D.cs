// Stand-in for UnityEngine.Physics2D (Unity engine), written from the game's calls: casts answered from the active
// BoxCollider2D components held, each a rectangle in the world; no physics simulation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public static class Physics2D
  {
    public const int DefaultRaycastLayers = -5;

    /// <summary>
    /// Sweeps a circle from origin along direction for distance and fills results with the boxes it meets, nearest
    /// first. A box the circle already touches at the start is hit at fraction 0; the normal then points from the
    /// box's nearest surface to the circle's centre (so a zero-length cast gives the normals of all touched boxes).
    /// </summary>
    public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results,
      float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
    {
      Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
      List<RaycastHit2D> hits = new List<RaycastHit2D>();
      foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
        if ((layerMask & (1 << box.gameObject.layer)) != 0 && CircleCast(box, origin, radius, dir, distance, out RaycastHit2D hit))
          hits.Add(hit);
      int count = 0;
      foreach (RaycastHit2D hit in hits.OrderBy(h => h.fraction))
      {
        if (count >= results.Length) break;
        results[count++] = hit;
      }
      return count;
    }

    static bool CircleCast(BoxCollider2D box, Vector2 origin, float r, Vector2 dir, float distance, out RaycastHit2D hit)
    {
      hit = default(RaycastHit2D);
      box.WorldBox(out Vector2 c, out Vector2 ax, out Vector2 ay, out Vector2 h);
      Vector2 rel = origin - c;
      Vector2 p = new Vector2(Vector2.Dot(rel, ax), Vector2.Dot(rel, ay));
      Vector2 d = new Vector2(Vector2.Dot(dir, ax), Vector2.Dot(dir, ay));
      float t = 0f;
      if ((p - Closest(p, h)).magnitude > r)
      {
        if (d.sqrMagnitude == 0f) return false;
        t = EntryTime(p, d, h, r);
        if (t < 0f || t > distance) return false;
      }
      Vector2 at = p + d * t;
      Vector2 q = Closest(at, h);
      Vector2 n;
      if ((at - q).sqrMagnitude > 0f) n = (at - q).normalized;
      else if (h.x - Mathf.Abs(at.x) <= h.y - Mathf.Abs(at.y)) { n = new Vector2(Mathf.Sign(at.x), 0f); q = new Vector2(n.x * h.x, at.y); }
      else { n = new Vector2(0f, Mathf.Sign(at.y)); q = new Vector2(at.x, n.y * h.y); }
      hit.collider = box;
      hit.point = c + ax * q.x + ay * q.y;
      hit.normal = ax * n.x + ay * n.y;
      hit.fraction = distance > 0f && !float.IsInfinity(distance) ? t / distance : 0f;
      return true;
    }

    static Vector2 Closest(Vector2 p, Vector2 h) { return new Vector2(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y)); }

    /// <summary>When a circle of radius r moving from p along d first touches the box of half sizes h (centred at 0); -1 if never.</summary>
    static float EntryTime(Vector2 p, Vector2 d, Vector2 h, float r)
    {
      float best = float.PositiveInfinity;
      // The box grown by r along each axis in turn (the flat sides of the rounded box) ...
      foreach (Vector2 g in new[] { new Vector2(h.x + r, h.y), new Vector2(h.x, h.y + r) })
      {
        float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
        bool miss = false;
        for (int i = 0; i < 2 && !miss; i++)
        {
          float pi = i == 0 ? p.x : p.y, di = i == 0 ? d.x : d.y, gi = i == 0 ? g.x : g.y;
          if (Mathf.Abs(di) < 1e-9f) { miss = pi < -gi || pi > gi; continue; }
          float t1 = (-gi - pi) / di, t2 = (gi - pi) / di;
          tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
          tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
        }
        if (!miss && tMin <= tMax && tMin >= 0f) best = Mathf.Min(best, tMin);
      }
      // ... and a circle of radius r about each corner (the rounded corners).
      foreach (Vector2 k in new[] { new Vector2(h.x, h.y), new Vector2(-h.x, h.y), new Vector2(h.x, -h.y), new Vector2(-h.x, -h.y) })
      {
        Vector2 m = p - k;
        float a = Vector2.Dot(d, d), b = 2f * Vector2.Dot(m, d), cc = Vector2.Dot(m, m) - r * r;
        float disc = b * b - 4f * a * cc;
        if (disc < 0f) continue;
        float t = (-b - Mathf.Sqrt(disc)) / (2f * a);
        if (t >= 0f) best = Mathf.Min(best, t);
      }
      return float.IsPositiveInfinity(best) ? -1f : best;
    }
  }
}
