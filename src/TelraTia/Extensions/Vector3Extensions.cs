using UnityEngine;

namespace TelraTia.Extensions
{
    public static class Vector3Extensions
    {
        /// <summary>
        /// Multiplies component by component, e.g. (1,2,3).Mul(2,2,0) is (2,4,0).
        /// </summary>
        public static Vector3 Mul(this Vector3 self, Vector3 other)
        {
            return new Vector3(self.x * other.x, self.y * other.y, self.z * other.z);
        }
    }
}
