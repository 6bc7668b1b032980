using System;
using System.Collections;
using System.Collections.Generic;
using PocketPonies.Utilities;
using TelraTia.Extensions;
using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// A navigation icon pointing at an entity of the location (or at an anchor, on the map). Its controller
    /// sets where it goes each frame (above the entity when UseOffset); a FOLLOW icon is kept at the screen
    /// edge while its entity is off screen, a STATIONARY one stays on its entity. It fades and pops in on
    /// request, and shows its centre or its edge look.
    /// </summary>
    public class HintIcon : MonoBehaviour
    {
        public enum eNavHintIconTypes
        {
            CHALLENGE,
            DOOR
        }

        public enum eNavHintIconBehaviourType
        {
            FOLLOW,
            STATIONARY
        }

        #region Inspector
        [SerializeField]
        private Collider2D m_Collider;

        /// <summary>
        /// Shows the kind of place the icon leads to (a sprite named after its icon type).
        /// </summary>
        [SerializeField]
        private AlriLix m_TypeSprite;

        [SerializeField]
        private GameObject m_CenterIcon;

        [SerializeField]
        private GameObject m_EdgeIcon;

        /// <summary>
        /// Where the icon sits from its target when UseOffset (above the entity).
        /// </summary>
        [SerializeField]
        private Vector3 m_Offset = new Vector3(0f, 150f, 0f);

        [SerializeField]
        private float m_PopInTime = 0.25f;

        /// <summary>
        /// How fast (a share of the way a second) an icon over the screen glides to its target; at the edges
        /// it keeps to its anchor.
        /// </summary>
        [SerializeField]
        private float m_GlideSpeed = 10f;

        /// <summary>
        /// The icon's scale shrinks from 1 to m_MinScale as its entity lies farther (in x) from the point it is
        /// scaled against, down to the minimum at m_ScaleDistance.
        /// </summary>
        [SerializeField]
        private float m_MinScale = 0.6f;

        [SerializeField]
        private float m_ScaleDistance = 2000f;
        #endregion

        private Transform m_Anchor;
        private StoppableCoroutine m_FadeCoroutine;
        private StoppableCoroutine m_PopInCoroutine;
        private float m_Scale = 1f;
        private bool m_IsInCenter;
        private bool m_IsPoppingIn;

        #region Properties
        public Collider2D Collider { get { return m_Collider; } }

        public EntityBase Entity { get; private set; }

        /// <summary>
        /// What the icon finally leads to (the end of a door's path), when it is not its own entity.
        /// </summary>
        public EntityData TargetEntityData { get; private set; }

        /// <summary>
        /// Where the entity (or anchor) the icon points at is.
        /// </summary>
        public Vector3 EntityPosition { get { return Entity != null ? Entity.transform.position : m_Anchor.position; } }

        public Vector3 HintIconPosition { get { return transform.position; } }

        public bool UseOffset { get; set; }

        public Vector3 TargetPosition { get; set; }
        #endregion

        #region Unity
        private void LateUpdate()
        {
            Vector3 target = UseOffset ? TargetPosition + m_Offset : TargetPosition;
            transform.position = m_IsInCenter ? Vector3.Lerp(transform.position, target, Mathf.Clamp01(m_GlideSpeed * Time.deltaTime)) : target;
        }
        #endregion

        #region Public
        public void Initialize(EntityBase entity, EntityData targetEntityData, eNavHintIconTypes iconType, eNavHintIconBehaviourType behaviourType)
        {
            Entity = entity;
            TargetEntityData = targetEntityData;
            Initialize(iconType);
        }

        /// <summary>
        /// An icon pointing at an anchor rather than an entity (a map location).
        /// </summary>
        public void Initialize(ChallengeEntityData challengeData, Transform anchor, eNavHintIconTypes iconType, eNavHintIconBehaviourType behaviourType)
        {
            m_Anchor = anchor;
            TargetEntityData = challengeData;
            Initialize(iconType);
            TargetPosition = anchor.position;
            UseOffset = true;
        }

        public void SetAlpha(float alpha)
        {
            FadeUtilities.SetRendererAlpha(new List<Renderer>(GetComponentsInChildren<Renderer>(true)), alpha);
        }

        public void FadeIcon(float fadeTime, float targetAlpha, Action onDone)
        {
            Stop(ref m_FadeCoroutine);
            m_FadeCoroutine = this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(new List<Renderer>(GetComponentsInChildren<Renderer>(true)), targetAlpha, fadeTime, onDone));
        }

        /// <summary>
        /// Shows the icon at full alpha, growing from nothing to its scale (at once when isInstant).
        /// </summary>
        public void PopInIcon(Action onDone, bool isInstant)
        {
            Stop(ref m_FadeCoroutine);
            Stop(ref m_PopInCoroutine);
            SetAlpha(1f);
            m_IsPoppingIn = true;
            m_PopInCoroutine = this.StartStoppableCoroutine(PopIn(isInstant ? 0f : m_PopInTime, onDone));
        }

        /// <summary>
        /// The icon takes no touches of its own: the entity it points at is what the player taps.
        /// </summary>
        public void CancelTouches()
        {
        }

        public void SetIsInCenter(bool isInCenter)
        {
            m_IsInCenter = isInCenter;
        }

        /// <summary>
        /// Shows the centre look (above its entity on screen) or the edge look (pointing off screen).
        /// </summary>
        public void SetSwapIcon(bool isCenterIcon)
        {
            m_CenterIcon.SetActive(isCenterIcon);
            m_EdgeIcon.SetActive(!isCenterIcon);
        }

        public void ScaleIcon(Vector3 from)
        {
            m_Scale = Mathf.Lerp(1f, m_MinScale, Mathf.Abs(EntityPosition.x - from.x) / m_ScaleDistance);
            if (!m_IsPoppingIn)
            {
                transform.localScale = Vector3.one * m_Scale;
            }
        }
        #endregion

        #region Private
        private void Initialize(eNavHintIconTypes iconType)
        {
            m_TypeSprite.SwitchSprite(iconType.ToString());
            gameObject.SetActive(true);
            SetSwapIcon(true);
        }

        private IEnumerator PopIn(float time, Action onDone)
        {
            for (float t = 0f; t < time; t += Time.deltaTime)
            {
                transform.localScale = Vector3.one * (m_Scale * t / time);
                yield return null;
            }

            transform.localScale = Vector3.one * m_Scale;
            m_IsPoppingIn = false;
            if (onDone != null)
            {
                onDone();
            }
        }

        private static void Stop(ref StoppableCoroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.Stop();
                coroutine = null;
            }
        }
        #endregion
    }
}
