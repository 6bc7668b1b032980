using UnityEngine;

namespace TelraTia.Extensions
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Sets the local scale so that the world (lossy) scale becomes the given one, dividing
        /// by the parent's world scale.
        /// </summary>
        public static void SetLossyScale(this Transform self, Vector3 lossyScale)
        {
            Vector3 parentScale = self.parent != null ? self.parent.lossyScale : Vector3.one;
            self.localScale = new Vector3(lossyScale.x / parentScale.x, lossyScale.y / parentScale.y, lossyScale.z / parentScale.z);
        }
    }
}
