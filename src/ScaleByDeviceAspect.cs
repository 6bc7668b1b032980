/*
 * Multiplies the object's local scale by a factor picked from a table of aspect ratios matched
 * against the main camera's aspect. Aspects are compared as whole hundredths, truncated, so 1.777
 * counts as 177. Scaling runs in Start and on every Resize call, and each run multiplies the
 * current scale again.
 */
using System;
using UnityEngine;

public class ScaleByDeviceAspect : MonoBehaviour
{
    private const int DECIMAL_PRECISION = 100;

    [Serializable]
    public struct ScreenAspectData
    {
        [Tooltip("The name for this screen size (optional).")]
        [SerializeField]
        private string m_Name;

        [SerializeField]
        [Tooltip("Aspect Ratio : w x h")]
        private Vector2 m_AspectRatio;

        [Tooltip("The local scale will be multiplied by this scale.")]
        public float m_ScaleRatio;

        /// <summary>
        /// Returns the aspect as an integer with 2 digits of precision represented.
        /// (ex. 1.77 -> 177)
        /// </summary>
        public int GetAspect()
        {
            // A height component of zero makes this division non-finite.
            return Mathf.FloorToInt((m_AspectRatio.x / m_AspectRatio.y) * DECIMAL_PRECISION);
        }
    }

    protected enum eScreenMode
    {
        LANDSCAPE,
        PORTRAIT
    }

    [SerializeField]
    private ScreenAspectData[] m_AspectDatas = null;
    [SerializeField]
    private bool m_ScaleZ = false;
    [SerializeField]
    [Header("Scaling Directions")]
    private bool m_ScaleX = true;
    [SerializeField]
    private bool m_ScaleY = true;

    protected void Start()
    {
        UpdateScale();
    }

    public void Resize()
    {
        UpdateScale();
    }

    /// <summary>
    /// Each call compounds: a ratio of 0.9 applied twice leaves 0.81 of the original scale. Empty
    /// or missing data leaves the scale untouched.
    /// </summary>
    protected void UpdateScale()
    {
        if (m_AspectDatas != null && m_AspectDatas.Length > 0)
        {
            float scale = GetScaleRatio(m_AspectDatas);

            Vector3 localScale = transform.localScale;
            if (m_ScaleX)
            {
                localScale.x *= scale;
            }
            if (m_ScaleY)
            {
                localScale.y *= scale;
            }
            if (m_ScaleZ)
            {
                localScale.z *= scale;
            }
            transform.localScale = localScale;
        }
    }

    /// <summary>
    /// If we're between the defined screen aspect ratios, it will base it off of closest
    /// aspect ratio we fit inside of (ex. 2.19f between 2.00f and 2.46f, will use 2.00f data)
    /// </summary>
    public static float GetScaleRatio(ScreenAspectData[] aspectDatas)
    {
        float scale = -1.0f;
        float defaultScale = 1.0f;

        if (aspectDatas != null && aspectDatas.Length > 0)
        {
            // Truncation means an aspect of 2.199 becomes 219, not 220.
            int aspect = Mathf.FloorToInt(CameraManager.Instance.MainCamera.aspect * DECIMAL_PRECISION);
            int lowestAspect = -1;
            int closestAspect = -1;
            int aspectMax = -1;
            for (int i = 0; i < aspectDatas.Length; i++)
            {
                lowestAspect = aspectDatas[i].GetAspect();
                // Tracks the entry with the smallest aspect as the fallback. The strict comparison
                // keeps the first entry among equal aspects.
                if (aspectMax < 0 || lowestAspect < aspectMax)
                {
                    aspectMax = lowestAspect;
                    defaultScale = aspectDatas[i].m_ScaleRatio;
                }

                // Keeps the largest aspect not above the camera's, and `>=` lets a later entry
                // with the same aspect win. Example: entries 200→0.9 and 246→0.8 with a camera at
                // 219 pick 0.9. A camera at 177 fits none, so it falls back to 0.9 from the
                // smallest entry.
                if (aspect >= lowestAspect && lowestAspect >= closestAspect)
                {
                    closestAspect = lowestAspect;
                    scale = aspectDatas[i].m_ScaleRatio;
                }
            }
        }

        // A matched negative ratio looks the same as no match here, so it also falls back to the
        // default.
        if (scale < 0)
        {
            return defaultScale;
        }

        return scale;
    }
}
