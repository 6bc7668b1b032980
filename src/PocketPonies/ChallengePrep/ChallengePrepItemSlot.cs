using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// A place a dragged item can be dropped on: it holds at most one item, at its item anchor. An
    /// item dragged nearer than the drop range can land; the hover ratio runs from 0 at the anchor
    /// to 1 at the hover range and beyond.
    /// </summary>
    public class ChallengePrepItemSlot : MonoBehaviour
    {
        public enum eLockState
        {
            UNLOCKED,
            LOCKED,
            OTHER_LOCK,
        }

        [SerializeField] private Transform m_ItemTransform = null;
        [SerializeField] private float m_DropRange = 150f;
        [SerializeField] private float m_HoverRange = 400f;

        [Header("Lock")]
        [SerializeField] private GameObject m_LockVisual = null;
        [SerializeField] private GameObject m_OtherLockVisual = null;

        private eLockState m_LockState = eLockState.UNLOCKED;

        #region Properties

        public BaseCPTouchableComponent ItemInSlot { get; private set; }

        public Transform ItemTransform { get { return m_ItemTransform != null ? m_ItemTransform : transform; } }

        /// <summary>
        /// Whether the slot takes an item now (a boost slot only over a chosen pony).
        /// </summary>
        public bool IsEquippable { get; set; }

        public bool IsLocked { get { return m_LockState != eLockState.UNLOCKED; } }

        public eLockState LockState
        {
            get { return m_LockState; }
            set
            {
                m_LockState = value;
                if (m_LockVisual != null)
                {
                    m_LockVisual.SetActive(value == eLockState.LOCKED);
                }
                if (m_OtherLockVisual != null)
                {
                    m_OtherLockVisual.SetActive(value == eLockState.OTHER_LOCK);
                }
            }
        }

        #endregion Properties

        public virtual void Assigned()
        {
        }

        public virtual void Unassigned()
        {
        }

        public virtual void OnHovering(bool isInDropRange, float proximityRatio)
        {
        }

        /// <summary>
        /// The item lands at the anchor and the slot holds it.
        /// </summary>
        public void Assign(BaseCPTouchableComponent item)
        {
            ItemInSlot = item;
            item.Slot = this;
            item.transform.SetParent(ItemTransform, false);
            item.transform.localPosition = Vector3.zero;
            OnHovering(false, 1f);
            Assigned();
        }

        /// <summary>
        /// The slot lets its item go (the item is not destroyed) and returns it.
        /// </summary>
        public BaseCPTouchableComponent Unassign()
        {
            BaseCPTouchableComponent item = ItemInSlot;
            if (item != null)
            {
                ItemInSlot = null;
                item.Slot = null;
                Unassigned();
            }
            return item;
        }

        /// <summary>
        /// How near a position is to the anchor: 0 on it, 1 at the hover range or beyond.
        /// </summary>
        public float GetProximityRatio(Vector3 position)
        {
            return Mathf.Clamp01(Distance(position) / m_HoverRange);
        }

        public bool IsInDropRange(Vector3 position)
        {
            return Distance(position) <= m_DropRange;
        }

        private float Distance(Vector3 position)
        {
            Vector2 offset = position - ItemTransform.position;
            return offset.magnitude;
        }
    }
}
