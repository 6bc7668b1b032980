/*
 * Treats the shelf container as dragged while an item is dragged or the cloned object anchor still
 * holds a child, so a clone that is still being processed counts as a drag.
 */
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    public class ChallengePrepScrollItemController : ScrollItemController
    {

        [SerializeField] private Transform m_ClonedObjectAnchor = null;

        public override bool IsItemContainerDragged
        {
            // If dragging an item or a clone still holds an object (being processed)
            get { return base.IsItemContainerDragged || (m_ClonedObjectAnchor != null && m_ClonedObjectAnchor.childCount > 0); }
        }
    }
}
