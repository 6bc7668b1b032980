using TelraTia.UnityIAP.Products;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Component that sets scale of objects in the inspector based on aspect ratio.
/// </summary>
public class ScaleByAspectRatio : MonoBehaviour
{
    /// <summary>
    /// Aspect values to test against
    /// </summary>
    private static readonly Vector2Int IPAD_ASPECT = new Vector2Int(3, 4);
    /// <summary>
    /// Both default ratios are width over height in portrait, 2/3 and 3/4.
    /// </summary>
    private static readonly Vector2Int IPHONE4_ASPECT = new Vector2Int(2, 3);

    /// <summary>
    /// Aspect ratio filter for unforseen aspect ratio changes.
    /// </summary>
    private const int ASPECT_RATIO_DECIMAL_PRECISION = 1000;

    /// <summary>
    /// Pairs of aspect radios and GameObjects and thier scales for each aspect ratio
    /// </summary>
    [SerializeField]
    private List<AspectRatioList> m_AspectRatioLists;

    /// <summary>
    /// Pairs GameObjects and thier scales for each aspect ratio
    /// </summary>
    [Serializable]
    private class GameObjectScale
    {
        [SerializeField]
        public GameObject ObjectToScale;

        [SerializeField]
        public Vector3 Scale;
    }

    /// <summary>
    /// A list of aspect ratio to scales for game objects matching the aspect ratios
    /// </summary>
    [Serializable]
    private class AspectRatioList
    {
        /// <summary>
        /// The Aspectratio as whole integers
        /// </summary>
        [SerializeField]
        public Vector2Int AspectRatio;

        /// <summary>
        /// The List of GameObjects and thier scales for each aspect ratio
        /// </summary>
        [SerializeField]
        public List<GameObjectScale> ObjectScales;

        /// <summary>
        /// Constructor. aspect ratio and init the object scale list
        /// </summary>
        public AspectRatioList(Vector2Int aspectRatio)
        {
            AspectRatio = aspectRatio;
            ObjectScales = new List<GameObjectScale>();
        }
    }

    /// <summary>
    /// Take the current Aspect Ratios from the MainCamera and then find the object scale that matches
    /// </summary>
    private void Awake()
    {
        //just add the aspect ratios in the unlikely case that they've been removed in the editor
        if(!m_AspectRatioLists.Exists(x => x.AspectRatio == IPAD_ASPECT))         //3,4
        {
            // Re-added entries have empty scale lists, so picking one rescales nothing.
            m_AspectRatioLists.Add(new AspectRatioList(IPAD_ASPECT));
        }

        if (!m_AspectRatioLists.Exists(x => x.AspectRatio == IPHONE4_ASPECT))     //2,3
        {
            m_AspectRatioLists.Add(new AspectRatioList(IPHONE4_ASPECT));
        }

        // Aspect is truncated to three decimals, e.g. 0.5625 becomes 0.562 and 2/3 becomes 0.666,
        // so floating noise cannot swap the pick.
        float currentAspectRatio = CameraManager.Instance.MainCamera.aspect;

        currentAspectRatio *= ASPECT_RATIO_DECIMAL_PRECISION;
        currentAspectRatio = Mathf.Floor(currentAspectRatio);
        currentAspectRatio /= ASPECT_RATIO_DECIMAL_PRECISION;

        int i;
        // Minus one marks "none found yet"; valid ratios are positive.
        float minimunPositiveAspectSelection = -1;
        float aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection;
        AspectRatioList bestScalerListForMinPost = null;

        float minimumNegativeAspectSelection = -1;
        AspectRatioList bestScalerListForMinNeg = null;

        // Picks the largest listed ratio not above the camera's; if all are above, the smallest
        // listed one. E.g. camera 0.7 with 2/3 and 3/4 listed picks 2/3.
        for (i = 0; i < m_AspectRatioLists.Count; i++)
        {
            // A zero y gives an infinite or NaN ratio; entries need positive integers.
            aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection = (float)m_AspectRatioLists[i].AspectRatio.x / (float)m_AspectRatioLists[i].AspectRatio.y;
            aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection *= ASPECT_RATIO_DECIMAL_PRECISION;
            aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection = Mathf.Floor(aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection);
            aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection /= ASPECT_RATIO_DECIMAL_PRECISION;

            //negative test, if a negative list hasn't been set or this list is the new smallest, set it
            if ((minimumNegativeAspectSelection < 0) || (aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection < minimumNegativeAspectSelection))
            {
                minimumNegativeAspectSelection = aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection;
                bestScalerListForMinNeg = m_AspectRatioLists[i];
            }

            //positive test, if not set, or new list is the greatest but less than the main camera aspect, set it
            if (minimunPositiveAspectSelection < 0 ||
                (aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection > minimunPositiveAspectSelection))
            {
                // Equal ratios count as fitting, so an exact 0.75 camera picks 3/4.
                if (currentAspectRatio - aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection >= 0)
                {
                    minimunPositiveAspectSelection = aspectRatioValueOfCurrentSelectionForMinimumPositiveSelection;
                    bestScalerListForMinPost = m_AspectRatioLists[i];
                }
            }
        }

        //if postive pick because its greater or eqaul to the camera, if negative pick because its minimum adt the end
        if (bestScalerListForMinPost != null)
        {
            for (i = 0; i < bestScalerListForMinPost.ObjectScales.Count; i++)
            {
                if (bestScalerListForMinPost.ObjectScales[i].ObjectToScale != null)
                {
                    bestScalerListForMinPost.ObjectScales[i].ObjectToScale.transform.localScale = bestScalerListForMinPost.ObjectScales[i].Scale;
                }
            }
        }
        else if (bestScalerListForMinNeg != null)
        {
            for (i = 0; i < bestScalerListForMinNeg.ObjectScales.Count; i++)
            {
                // Entries with no object are skipped instead of throwing.
                if (bestScalerListForMinNeg.ObjectScales[i].ObjectToScale != null)
                {
                    bestScalerListForMinNeg.ObjectScales[i].ObjectToScale.transform.localScale = bestScalerListForMinNeg.ObjectScales[i].Scale;
                }
            }
        }
    }
}
