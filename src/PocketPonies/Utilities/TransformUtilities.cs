using UnityEngine;
using System.Collections.Generic;

namespace PocketPonies.Utilities
{
    public class TransformUtilities
    {
        #region Find
        /// <summary>
        /// Iterate through the parent recursively while checkign whether the name contains the string "_child", designed for PreviewBundlePonyRenderers
        /// </summary>
        public static void FindChildByName(Transform parent, ref List<Transform> result, string name)
        {
            // Both tests must pass: the name has to contain the search string and also "_child",
            // so a match on name alone is not added.
            if ((parent.name.Contains(name) && parent.name.Contains("_child")))
            {
                result.Add(parent);
            }

            // Recursion continues into children even after a match, so nested matching transforms
            // are all collected, parent before its descendants.
            for (int i = 0; i < parent.childCount; i++)
            {
                FindChildByName(parent.GetChild(i), ref result, name);
            }
        }


        /// <summary>
        /// Find transform by digging into child containing bone_name
        /// </summary>
        /// <param name="transformName">Transform name you want to find as string.</param>
        /// <param name="currentTransform">Transform to start looking from, (plays nice if you require recursive search).</param>
        /// <param name="toAssignTransform">Sets the first finding of transformName to object you pass in.</param>
        /// <param name="exactMatch">If true, the name must equal transformName instead of containing it.</param>
        public static void FindTransformContainingName(string transformName, Transform currentTransform, ref Transform toAssignTransform, bool exactMatch = false, bool ignoreCase = false)
        {
            // Exact matching trims surrounding whitespace on both names; contains matching does
            // not trim.
            bool found = false;

            if (ignoreCase)
                found = ((exactMatch && currentTransform.name.ToLower().Trim() == transformName.ToLower().Trim()) || (!exactMatch && currentTransform.name.ToLower().Contains(transformName.ToLower())));
            else
                found = ((exactMatch && currentTransform.name.Trim() == transformName.Trim()) || (!exactMatch && currentTransform.name.Contains(transformName)));

            // On a match the search stops descending below this transform, but sibling branches
            // still run, so a later match in another branch overwrites the earlier one and the
            // last match found in depth-first order wins.
            if (found)
                toAssignTransform = currentTransform;
            else
            {
                // If nothing matches anywhere, toAssignTransform keeps whatever value the caller
                // passed in.
                for (int i = 0; i < currentTransform.childCount; i++)
                {
                    FindTransformContainingName(transformName, currentTransform.GetChild(i), ref toAssignTransform, exactMatch, ignoreCase);
                }
            }
        }

        /// <summary>
        /// Finda all transforms by digging into child containing bone_name
        /// </summary>
        /// <param name="transformName">Transform name you want to find as string.</param>
        /// <param name="currentTransform">Transform to start looking from, (plays nice if you require recursive search).</param>
        /// <param name="transformList">Adds the finding of transformName to object you passed in as list.</param>
        /// <param name="exactMatch">If true, the name must equal transformName instead of containing it.</param>
        public static void FindAllTransformsContainingName(string transformName, Transform currentTransform, ref List<Transform> transformList, bool exactMatch = false, bool ignoreCase = false)
        {
            bool found = false;

            // Unlike FindTransformContainingName, exact matching here does not trim whitespace.
            if (ignoreCase)
                found = ((exactMatch && currentTransform.name.ToLower() == transformName.ToLower()) || (!exactMatch && currentTransform.name.ToLower().Contains(transformName.ToLower())));
            else
                found = ((exactMatch && currentTransform.name == transformName) || (!exactMatch && currentTransform.name.Contains(transformName)));

            if (found)
            {
                // A null list is created on the first match only, so with no matches a null list
                // stays null.
                if (transformList == null)
                    transformList = new List<Transform>();

                transformList.Add(currentTransform);
            }

            // Children are searched even below a match, so nested matches are all added in
            // depth-first order.
            for (int i = 0; i < currentTransform.childCount; i++)
            {
                FindAllTransformsContainingName(transformName, currentTransform.GetChild(i), ref transformList, exactMatch, ignoreCase);
            }
        }
        #endregion
    }
}
