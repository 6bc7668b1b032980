using System;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// An item of challenge prep that the player drags onto a slot. A touch on a shelf item makes a
    /// clone of it and drags the clone; a touch on a clone (an item in a slot) drags the clone
    /// itself. The slot observers hear each move (Dragged) and the drop (Dropped) and decide where
    /// the clone goes.
    /// </summary>
    public abstract class BaseCPTouchableComponent : MonoBehaviour, ITouchable
    {
        /// <summary>
        /// Told of the dragged clone on each touch move.
        /// </summary>
        public static event Action<BaseCPTouchableComponent> Dragged;

        /// <summary>
        /// Told of the dragged clone when the touch ends.
        /// </summary>
        public static event Action<BaseCPTouchableComponent> Dropped;

        [SerializeField] private AudioClip m_SnapSFX = null;

        protected bool m_IsClone;
        protected BaseCPTouchableComponent m_Clone;
        private BaseCPTouchableComponent m_Original;
        private bool m_IsSelected;
        private bool m_IsDragging;
        private TouchableComponent m_TouchableComponent;

        #region Properties

        public abstract string ItemId { get; }

        /// <summary>
        /// A hidden item takes no touches.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// The shelf item a clone was made from (the item itself for a shelf item).
        /// </summary>
        public BaseCPTouchableComponent Original { get { return m_IsClone ? m_Original : this; } }

        public bool IsSelected { get { return m_IsSelected; } }

        /// <summary>
        /// The slot the item sits in; null while it is not in one.
        /// </summary>
        public ChallengePrepItemSlot Slot { get; set; }

        public bool IsEquipped { get { return Slot != null; } }

        #endregion Properties

        protected virtual void Start()
        {
            m_TouchableComponent = new TouchableComponent(this, false);
            m_TouchableComponent.RegisterTouchComponent(TouchHandler.Priority.Interface6);
        }

        public virtual void OnSelection(bool isSelected)
        {
            m_IsSelected = isSelected;
        }

        #region ITouchable

        /// <summary>
        /// True on the touch that starts a drag: of a new clone for a shelf item, of the item itself
        /// for a clone.
        /// </summary>
        public virtual bool OnTouchBegan(TouchEvent evt)
        {
            if (IsHidden || !isActiveAndEnabled || !IsTouchedBy(evt))
            {
                return false;
            }

            if (!m_IsClone)
            {
                if (!CanCreateClone())
                {
                    OnCloneCreateFailed();
                    return false;
                }
                CreateClonedObject();
            }

            m_IsDragging = true;
            return true;
        }

        public void OnTouchMoved(TouchEvent evt)
        {
            BaseCPTouchableComponent dragged = DraggedItem;
            if (dragged != null)
            {
                Vector3 position = CameraManager.Instance.MainCamera.ScreenToWorldPoint(evt.position);
                position.z = dragged.transform.position.z;
                dragged.transform.position = position;
                if (Dragged != null)
                {
                    Dragged(dragged);
                }
            }
        }

        public void OnTouchEnded(TouchEvent evt)
        {
            BaseCPTouchableComponent dragged = DraggedItem;
            m_IsDragging = false;
            if (dragged != null)
            {
                if (!m_IsClone)
                {
                    // The shelf item can make a new clone once this one has landed.
                    m_Clone = null;
                }
                if (Dropped != null)
                {
                    Dropped(dragged);
                }
            }
        }

        #endregion ITouchable

        protected virtual bool CanCreateClone()
        {
            return m_Clone == null;
        }

        /// <summary>
        /// The clone starts where the shelf item is, at the root of the scene so the shelf's scroll
        /// does not carry it.
        /// </summary>
        protected virtual void CreateClonedObject()
        {
            m_Clone = Instantiate(this, transform.root);
            m_Clone.transform.position = transform.position;
            m_Clone.m_IsClone = true;
            m_Clone.m_Original = this;
            m_Clone.Slot = null;
        }

        protected virtual void OnCloneCreateFailed()
        {
        }

        protected void PlaySnapSFX()
        {
            AudioManager.Instance.PlaySFX(m_SnapSFX);
        }

        private BaseCPTouchableComponent DraggedItem
        {
            get
            {
                if (!m_IsDragging)
                {
                    return null;
                }
                return m_IsClone ? this : m_Clone;
            }
        }

        /// <summary>
        /// Whether the touch lies on the item's collider, as the main camera sees it.
        /// </summary>
        private bool IsTouchedBy(TouchEvent evt)
        {
            Collider2D itemCollider = GetComponent<Collider2D>();
            if (itemCollider == null)
            {
                return false;
            }

            Vector3 point = CameraManager.Instance.MainCamera.ScreenToWorldPoint(evt.position);
            point.z = itemCollider.bounds.center.z;
            return itemCollider.bounds.Contains(point);
        }
    }
}
