using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// How shots bounce.
    /// </summary>
    public static class CollisionUtilities
    {
        /// <summary>
        /// The direction after bouncing off the surfaces with these normals: reflected about their mean
        /// normal when heading into it, else unchanged (as with no normal at all).
        /// </summary>
        public static Vector2 GetIncidentAngle(Vector2 direction, List<Vector2> normals)
        {
            Vector2 normal = Vector2.zero;
            for (int i = 0; i < normals.Count; ++i)
            {
                normal += normals[i].normalized;
            }

            if (normal.sqrMagnitude <= 0.0f)
            {
                return direction;
            }

            normal.Normalize();
            float dot = Vector2.Dot(direction, normal);
            return dot < 0.0f ? direction - 2.0f * dot * normal : direction;
        }
    }
}
