/*
 * Passes touches from the touch handler to three callbacks set by whoever is aiming the pony. Each
 * screen position is turned into a world point on the z = 0 plane through the main camera. Awake
 * registers with the handler at Interface6 priority. RegisterTouches and UnregisterTouches swap
 * the callbacks, and a missing callback or an inactive component makes a touch go unhandled here.
 */
using System;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The touches that aim and fire the selected pony: while active, each touch's begin, move and end
    /// reach the registered pony as world positions (as the main camera sees them).
    /// </summary>
    public class PonyTouchController : MonoBehaviour, ITouchable
    {
        private TouchableComponent m_TouchableComponent;
        private Action<Vector3> m_OnTouchBegan;
        private Action<Vector3> m_OnTouchMoved;
        private Action<Vector3> m_OnTouchEnded;

        public TouchHandler TouchHandler { get { return m_TouchableComponent.getTouchHandler(); } }

        private void Awake()
        {
            m_TouchableComponent = new TouchableComponent(this, false);
            m_TouchableComponent.RegisterTouchComponent(TouchHandler.Priority.Interface6);
        }

        public void RegisterTouches(Action<Vector3> onTouchBegan, Action<Vector3> onTouchMoved, Action<Vector3> onTouchEnded)
        {
            m_OnTouchBegan = onTouchBegan;
            m_OnTouchMoved = onTouchMoved;
            m_OnTouchEnded = onTouchEnded;
        }

        public void UnregisterTouches()
        {
            m_OnTouchBegan = null;
            m_OnTouchMoved = null;
            m_OnTouchEnded = null;
        }

        #region ITouchable
        public bool OnTouchBegan(TouchEvent evt)
        {
            // Returns Tell's result, which is false when no begin callback is registered or the
            // component is not active and enabled.
            return Tell(m_OnTouchBegan, evt);
        }

        public void OnTouchMoved(TouchEvent evt)
        {
            // Tell's result is dropped, since the move and end handlers return nothing.
            Tell(m_OnTouchMoved, evt);
        }

        public void OnTouchEnded(TouchEvent evt)
        {
            Tell(m_OnTouchEnded, evt);
        }
        #endregion

        private bool Tell(Action<Vector3> callback, TouchEvent evt)
        {
            // The isActiveAndEnabled check lets a disabled controller keep its callbacks yet
            // ignore touches until it is enabled again.
            if (callback == null || !isActiveAndEnabled)
            {
                return false;
            }

            Vector3 worldPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(evt.position);
            // ScreenToWorldPoint leaves a depth that depends on the camera and the input z, so z
            // is zeroed and every callback gets a point on the z = 0 plane.
            worldPosition.z = 0.0f;
            callback(worldPosition);
            return true;
        }
    }
}
