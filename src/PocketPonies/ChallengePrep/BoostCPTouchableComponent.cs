/*
 * Handles a boost item on the Challenge Prep shelf as a touchable that can be dragged out as a
 * clone. Start builds the boost wrapper only when the object is not a clone. When a drag creates a
 * clone, CreateClonedObject places it at a fixed z and takes one boost from the saddlebag count.
 * It also prepares the clone's info popup and equip visual. Deselecting the shelf item gives that
 * boost back through OnSelection. Touch begin resets an equipped boost's scale and equip visual,
 * and FadeOut fades the equip sprite before running a callback.
 */
using TelraTia.Extensions;
using PocketPonies.Utilities;
using System;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// TouchableComponent for CP Boosts that handles their behavior when being touched
    /// </summary>
    public class BoostCPTouchableComponent : BaseCPTouchableComponent
    {
        /// <summary>
        /// Z offset for the clones, this way they are always in front and being touched before the rest of the stuff in the scene
        /// </summary>
        public const float CLONED_BOOST_Z_OFFSET = -30f;

        /// <summary>
        /// ChallengePrepSelectedBoosts compares this key with the string form of a boost type to
        /// find the shelf item to select or deselect.
        /// </summary>
        public override string ItemId { get { return m_SaddlebagBoost.Key; } }
        public UIButton SpecialButton { get { return m_SaddlebagBoost.SpecialButton; } }

        /// <summary>
        /// Represents a position for the hint arrow
        /// </summary>
        public Vector3 HintPosition { get { return m_BoostWrapper.BottleAnimation.transform.position; } }
        /// <summary>
        /// True only while the saddlebag count is above zero; CanCreateClone relies on it, so an
        /// empty boost is never dragged out.
        /// </summary>
        public bool HasBoostsLeft { get { return m_SaddlebagBoost.CurrentBoostAmount > 0; } }

        /// <summary>
        /// Time for the FadeOut before disabling
        /// </summary>
        private const float FADE_OUT_TIME = 0.3f;

        /// <summary>
        /// Source of the key, count and purchase state; every count change made here is forwarded
        /// to it.
        /// </summary>
        [Header("Boost Info")]
        [SerializeField] private CPSaddlebagBoost m_SaddlebagBoost = null;

        /// <summary>
        /// Info of the boost, corresponds to the on-screen popup that shows information about the boost when it is a clone
        /// </summary>
        [SerializeField] private BoostInfo m_BoostInfoText = null;

        /// <summary>
        /// When this is null, SetBoostEquipVisualActive does nothing at all.
        /// </summary>
        [Header("On Equipped VFX")]
        [SerializeField] private TimelineAnimationStarter m_BoostEquipAnimation = null;

        /// <summary>
        /// Holds the container with the components that manipulate the Boost's behavior and visuals
        /// </summary>
        [SerializeField, HideInInspector]
        private SaddlebagBoost.sBoostWrapper m_BoostWrapper = new SaddlebagBoost.sBoostWrapper();

        /// <summary>
        /// Routine that coordinates the FadeOut effect of the boost clone.
        /// </summary>
        private StoppableCoroutine m_FadeOutCoroutine = null;

        protected override void Start()
        {
            base.Start();

            // Only a non-clone builds a wrapper from its saddlebag boost; a clone reads its bottle
            // animation and shadow from the wrapper value it already holds.
            if (!m_IsClone)
            {
                m_BoostWrapper = m_SaddlebagBoost.CreateBoostWrapper();
            }
        }

        /// <summary>
        /// Triggers when the touch begins
        /// </summary>
        /// <param name="evt"></param>
        /// <returns></returns>
        public override bool OnTouchBegan(TouchEvent evt)
        {
            // The base decides whether the touch is taken; true here marks the first frame the
            // drag is detected.
            bool result = base.OnTouchBegan(evt);

            // If this is the first frame when we detected the drag
            if (result)
            {
                // Reset Scale if already selected
                if (IsEquipped)
                {
                    // An equipped boost that is picked up again is set back to a lossy scale of
                    // one and loses its equip effect, so it is dragged as the plain bottle.
                    transform.SetLossyScale(Vector3.one);
                    SetBoostEquipVisualActive(false);
                }

                PlaySnapSFX();
            }

            return result;
        }

        /// <summary>
        /// Enable or Disable the visual that is shown when the boost is selected
        /// </summary>
        /// <param name="active"></param>
        public void SetBoostEquipVisualActive(bool active)
        {
            if (m_BoostEquipAnimation != null)
            {
                // The equip effect and the bottle root are toggled opposite each other, so only
                // one of them shows.
                m_BoostEquipAnimation.gameObject.SetActive(active);
                m_BoostWrapper.BottleAnimation.ToggleRoot(!active);

                if (active)
                {
                    m_BoostEquipAnimation.Play();
                }
                else
                {
                    // Switching the effect off restarts the bottle's default animation before the
                    // timeline is stopped.
                    m_BoostWrapper.BottleAnimation.PlayDefaultAnimation();
                    m_BoostEquipAnimation.Stop();
                }
            }
        }

        public void OnPurchaseRefresh()
        {
            m_SaddlebagBoost.OnPurchaseRefresh();
        }

        public void RefreshCount(bool onlyVisual = true)
        {
            m_SaddlebagBoost.RefreshCount(onlyVisual);
        }

        public override void OnSelection(bool isSelected)
        {
            base.OnSelection(isSelected);

            // Deselecting returns the boost that CreateClonedObject took, then redraws the count.
            // Example: 3 owned, a drag leaves 2, deselecting brings it back to 3.
            if (!isSelected)
            {
                m_SaddlebagBoost.IncrementBoostCount();
                RefreshCount();
            }
        }

        /// <summary>
        /// Fade out and execute an action, used when the boost becomes a clone
        /// </summary>
        public void FadeOut(Action onComplete)
        {
            //Disable boost info popup
            m_BoostInfoText.gameObject.SetActive(false);

            //Stop execution of previous FadeOut
            if (m_FadeOutCoroutine != null)
            {
                // Stopping the earlier fade keeps two fades from driving the same sprite's alpha
                // at once.
                m_FadeOutCoroutine.Stop();
            }

            AlriLix sprite = m_BoostEquipAnimation.GetComponentInChildren<AlriLix>();
            // The added callback clears the field once the fade ends, so a later FadeOut never
            // stops a routine that has already finished; it runs after the caller's delegate
            // because delegates run in the order they were added.
            onComplete += () => { m_FadeOutCoroutine = null; };
            // Fades the equip sprite to alpha 0 over 0.3 seconds, then calls the combined
            // callback.
            m_FadeOutCoroutine = new StoppableCoroutine(this, FadeUtilities.FadeAlriLix(sprite, FADE_OUT_TIME, 0f, onComplete), true);
        }

        /// <summary>
        /// Check that there are boosts left
        /// </summary>
        /// <returns></returns>
        protected override bool CanCreateClone()
        {
            // Needs both the base conditions and a count of at least one; with a count of 0 no
            // clone is made.
            return base.CanCreateClone() && HasBoostsLeft;
        }

        /// <summary>
        /// Move Boost to CloneHolder and Actually decrement the count of available boosts
        /// </summary>
        protected override void CreateClonedObject()
        {
            base.CreateClonedObject();

            // The base may leave m_Clone null, and in that case no boost is taken from the count.
            if (m_Clone != null)
            {
                Vector3 cloneZPosition = transform.position;
                // The z is assigned, not added, so a clone of a shelf item at z 5 lands at z -30,
                // the same as every other clone.
                cloneZPosition.z = CLONED_BOOST_Z_OFFSET;
                m_Clone.transform.position = cloneZPosition;

                m_SaddlebagBoost.DecrementBoostCount();
                RefreshCount();

                // The clone is prepared with this object's saddlebag key, not its own.
                InitializeBoostClone(m_Clone as BoostCPTouchableComponent);
            }
        }

        protected override void OnCloneCreateFailed()
        {
            base.OnCloneCreateFailed();

            // The empty-boost event fires only when no purchase button is showing, so tapping an
            // empty boost that offers a purchase raises nothing here.
            if (!m_SaddlebagBoost.IsShowingPurchaseButton)
            {
                GameEvents.Fire(GameEvent.OnEmptyBoostTapped, this);
            }
        }

        /// <summary>
        /// Initialize the clone of the boost
        /// </summary>
        /// <param name="clone"></param>
        private void InitializeBoostClone(BoostCPTouchableComponent clone)
        {
            //Disable clone's shadow
            if (clone.m_BoostWrapper.BottleShadow != null)
            {
                clone.m_BoostWrapper.BottleShadow.enabled = false;
            }

            //Enable and Initialize boost info text
            clone.m_BoostInfoText.Initialize(m_SaddlebagBoost.Key);

            //Reset EquipAnimation
            clone.m_BoostEquipAnimation.transform.localPosition = Vector3.zero;
            // The new clone starts with its equip visual off, which also shows its bottle and
            // restarts the bottle's default animation.
            clone.SetBoostEquipVisualActive(false);
        }
    }
}
