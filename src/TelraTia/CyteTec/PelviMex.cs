/*
 * Drives an Animator by setting triggers named after clips, and adds a FIFO play queue, idle
 * fallback clips, per-clip end callbacks and observer notifications on top. Clips added at run
 * time replace controller placeholder clips named with the Custom prefix through an
 * AnimatorOverrideController, and they play by the placeholder's trigger. Play either starts a
 * clip at once, clearing the queue, or queues it; PlayAnimation then applies speed, wrap mode,
 * crossfade and callbacks and records the clip as current. Animation events call
 * OnAnimationClipStart and OnAnimationClipEnd, which restart, reverse or advance the queue
 * according to the wrap mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.CyteTec
{
    /// <summary>
    /// The controller is driven by a trigger per clip name and by a float parameter named by
    /// SPEED_PARAMETER_ID; run-time clips need placeholder clips whose names contain the Custom
    /// prefix.
    /// </summary>
    [RequireComponent (typeof(Animator))]
	public class PelviMex : Subject
	{
	    private const string ROOT_NAME = "Root";

        public const string ON_PLAY_ANIMATION = "ON_PLAY_ANIMATION";
        public const string ON_ANIMATION_ENDED = "ON_ANIMATION_ENDED";
        public const string ON_ANIMATION_DESTROYED = "ON_ANIMATION_DESTROYED";

        /// <summary>
        /// Yields slot names such as Custom000, or Custom007 for slot 7; the const prefix declared
        /// below is a compile-time value, so using it here is fine.
        /// </summary>
        public static readonly string RUNTIME_CLIP_NAME_FORMAT = RUNTIME_CLIP_NAME_PREFIX + "{0:D3}";

        private const string RUNTIME_CLIP_NAME_PREFIX = "Custom";

	    public const string IDLE_STATE_ID = "__Idle__";
        public const string SPEED_PARAMETER_ID = "__Speed__";

        /// <summary>
        /// These strings must match the private handler method names, because the animation events
        /// added to clips call methods by these names.
        /// </summary>
        public const string ON_ANIMATION_END_CALLBACK_NAME = "OnAnimationClipEnd";
        public const string ON_ANIMATION_START_CALLBACK_NAME = "OnAnimationClipStart";

        /// <summary>
        /// Keys of the Hashtable passed to Play. The casts below expect CROSSFADE, QUEUE and
        /// CLEAR_QUEUE as bool, CROSSFADE_DURATION and SPEED as boxed float, WRAP_MODE as WrapMode,
        /// CLIP_ENDED_CALLBACK as Action&lt;string&gt; and LAST_ANIMATION_NAME as string; an int
        /// SPEED such as 1 fails to unbox.
        /// </summary>
        public enum eAnimationParameters
        {
            CROSSFADE,
            CROSSFADE_DURATION,
            QUEUE,
            SPEED,
            WRAP_MODE,
            CLEAR_QUEUE,
            CLIP_ENDED_CALLBACK,
            LAST_ANIMATION_NAME
        }

#pragma warning disable 0649
		[SerializeField]
		[Tooltip("Runs these whenever there is nothing else to play. Ex. Idle")]
		private AnimationClip [] m_DefaultAnimations;

		[Tooltip ("If not random, it will play them in a looping order")]
		[SerializeField]
		private bool m_PlayDefaultAtRandom;

		[SerializeField]
		private WrapMode m_WrapMode;

        [SerializeField]
        private AnimationClip m_OnEnabledAnimation;
#pragma warning restore 0649

        public AnimationClip [] DefaultAnimations { 
			get { return m_DefaultAnimations; }
			// Setting this rebuilds the name array that PlayDefaultAnimation actually plays from.
			set { m_DefaultAnimations = value; UpdateDefaultAnimationNames (); }
		}
		public AnimationClip [] AllAnimations { get { return m_Animator.runtimeAnimatorController.animationClips; } }
        public AnimationClip OnEnabledAnimation 
        {
            get { return m_OnEnabledAnimation; }
            set { m_OnEnabledAnimation = value; }
        }

        public bool PlayAutomatically 
        {
            get { return m_PlayAutomatically; }
            set { m_PlayAutomatically = value; }
        }

        /// <summary>
        /// A value set here lasts only until the next PlayAnimation or PlayDefaultAnimation, which
        /// reset it to the wrap mode captured by Initialize unless WRAP_MODE is given.
        /// </summary>
        public WrapMode CurrentWrapMode {
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

        /// <summary>
        /// Goes through the animator's speed float parameter once the Animator is initialized, and
        /// through a cached value before that; the next play resets it to the initial speed.
        /// </summary>
        public float Speed 
		{ 
			get { return GetSpeed (); }
			set { SetSpeed (value); }
		}

        /// <summary>
        /// Holds the trigger name last played, which for a run-time clip is its slot name such as
        /// Custom000 rather than the clip's own name; it is cleared when a clip ends with nothing
        /// after it.
        /// </summary>
        public string CurrentAnimation { get { return m_LastAnimationName; } }

        /// <summary>
        /// Reads the field without initializing, so it is true before OnEnable or any
        /// InternalAnimator access has run.
        /// </summary>
        public bool IsRuntimeControllerNull
        {
            get
            {
                return m_Animator == null || m_Animator.runtimeAnimatorController == null;
            }
        }

        private Animator m_Animator;

        private AnimatorOverrideController m_AnimatorOverrideController;

        /// <summary>
        /// FIFO of pending clip names with their parameter tables; the tables are held by
        /// reference, so later edits by the caller reach queued entries.
        /// </summary>
        private Queue<KeyValuePair<string, Hashtable>> m_AnimationQueue = new Queue<KeyValuePair<string, Hashtable>>();
        /// <summary>
        /// Run-time clips keyed by clip name; m_RuntimeOverrideTriggers maps the same names to the
        /// slot name, which serves as both trigger and override key.
        /// </summary>
        private Dictionary<string, AnimationClip> m_RuntimeOverrideAnimationClips = new Dictionary<string, AnimationClip>();
        private Dictionary<string, string> m_RuntimeOverrideTriggers = new Dictionary<string, string>();

        /// <summary>
        /// Parameters of the clip last played, reused by the Loop replay in OnAnimationClipEnd and
        /// for the speed restored in OnAnimationClipStart.
        /// </summary>
        private Hashtable m_LastAnimationParameters = null;

        private float m_InitialSpeed = 1f;
		private WrapMode m_InitialWrapMode;

		private string m_LastAnimationName;

        private bool m_IsPlaying;

		private Transform m_RootTransform;

	    private int m_DefaultAnimationIndex;

	    /// <summary>
	    /// One end callback per trigger name; a newer callback for the same name replaces the older
	    /// one.
	    /// </summary>
	    private Dictionary<string, Action<string>> m_OnClipEnded = new Dictionary<string, Action<string>>();

#pragma warning disable 0649
        [SerializeField]
        private bool m_PlayAutomatically = true;

        private string [] m_DefaultAnimationNames;

        [SerializeField]
        [Range (-1, 1f)]
        private float m_CrossFadeDuration = 0.1f;

        [Range (-10, 10f)]
        [SerializeField]
        private float m_Speed = 1f;
#pragma warning restore 0649

		bool m_IsInitialized;

        /// <summary>
        /// Every access runs Initialize first, so any member that reaches the animator through this
        /// property initializes the component lazily.
        /// </summary>
        private UnityEngine.Animator InternalAnimator
        { 
			get {
				Initialize ();
				return m_Animator;
			}
		} 

		/// <summary>
		/// An OnEnabled clip plays in place of the idle clips; idle clips start only when there is
		/// no OnEnabled clip and auto-play is on.
		/// </summary>
		private void OnEnable ()
		{
			Initialize ();
		    if (m_OnEnabledAnimation != null) {
                PlayOnEnableAnimation();
            } else if (m_PlayAutomatically) {
                PlayDefaultAnimation();
            }
		}

		/// <summary>
		/// Reports the recorded clip as ended, then Stop drops the queue and any pending end
		/// callbacks without calling them.
		/// </summary>
		private void OnDisable ()
        {
            if (!string.IsNullOrEmpty(m_LastAnimationName))
            {
                NotifyObservers(new sNotification(ON_ANIMATION_ENDED, gameObject, m_LastAnimationName));
            }
			Stop ();
		}

		/// <summary>
		/// Destroys the override controller that Initialize created for this component, then
		/// reports the last clip as destroyed.
		/// </summary>
		protected override void OnDestroy ()
        {
            base.OnDestroy ();
            if (m_AnimatorOverrideController)
            {
                Destroy(m_AnimatorOverrideController);
            }
            if (!string.IsNullOrEmpty(m_LastAnimationName))
            {
                NotifyObservers(new sNotification(ON_ANIMATION_DESTROYED, gameObject, m_LastAnimationName));
            }
        }

        //Will add a brand new animation to the controller.
        public void AddAnimationClip (AnimationClip animationClip)
        {
            if (animationClip == null) {
                return;
            }

	        // Capacity is the number of controller clips whose names contain the Custom prefix
	        // anywhere; with Custom000 to Custom002 in the controller, a fourth run-time clip is
	        // refused with a warning.
	        int maxRunTimeAnimationClipCount = GetMaxRuntimeAnimationClipCount();
            if (m_RuntimeOverrideAnimationClips.Keys.Count >= maxRunTimeAnimationClipCount) {
                Debug.LogWarningFormat(gameObject, "All runtime AnimationClip slots are full (>= {0}). Please remove some unused runtime AnimationClips (or reimport with a larger \"{1}\" value).", maxRunTimeAnimationClipCount, "Custom Animation Count");
                return;
            }

            // The slot index is the lowest one not held by another runtime clip, so slots freed
            // by a removal are reused.
            int slotIndex = 0;
            while (m_RuntimeOverrideTriggers.ContainsValue(string.Format(RUNTIME_CLIP_NAME_FORMAT, slotIndex))) {
                slotIndex++;
            }
            string overridedClipName = string.Format(RUNTIME_CLIP_NAME_FORMAT, slotIndex);
            // Dictionary.Add throws if a clip with the same name is already registered, so callers
            // check HasAnimationClip first, as PlayAnimationClip does.
            m_RuntimeOverrideAnimationClips.Add(animationClip.name, animationClip);
            m_RuntimeOverrideTriggers.Add(animationClip.name, overridedClipName);

            // Gives the clip start and end events so that queue and wrap handling work for it; the
            // events stay on the clip object even after it is removed here.
            AddEventsToAnimationClip(animationClip);

            // Replaces the placeholder clip named by the slot with this clip, so firing the slot's
            // trigger plays it; the Animator is then rebound.
            m_AnimatorOverrideController[overridedClipName] = animationClip;
            InternalAnimator.Rebind();
        }

        public void RemoveAnimationClip (string animationClipName) 
        {
            if (string.IsNullOrEmpty(animationClipName)) {
                return;
            }

            // Throws KeyNotFoundException for a name that was never added; clearing the override
            // frees the slot index for the next AddAnimationClip.
            string clipKey = m_RuntimeOverrideTriggers[animationClipName];
            m_RuntimeOverrideAnimationClips.Remove(animationClipName);
            m_RuntimeOverrideTriggers.Remove(animationClipName);
            m_AnimatorOverrideController[clipKey] = null;
            InternalAnimator.Rebind();
        }

        public bool HasAnimation (string animationName) 
		{
			return GetAnimationClip (animationName, false) != null;
		}

		public bool HasAnimationClip (AnimationClip animationClip)
		{
			if (animationClip != null) {
				return GetAnimationClip (animationClip.name, false) != null;
			}

			return false;
		}

		public void PlayAnimationClip (AnimationClip animationClip, Hashtable parameters = null, bool autoAddMissingClips = true)
		{
			if (animationClip == null) {
				return;
			}

			// The second check skips playing when the add was not allowed or failed, for example
			// when all slots are full.
			if (!HasAnimationClip (animationClip)) {
                if (autoAddMissingClips) {
                    AddAnimationClip(animationClip);
                }
            }

            if (HasAnimationClip(animationClip)) {
                PlayAnimation (animationClip.name, parameters);
            }
		}

		public void SetAnimationController (RuntimeAnimatorController controller)
		{
			InternalAnimator.runtimeAnimatorController = controller;
		}

        /// <summary>
        /// Searches run-time clips first, then the controller's clips by exact name, then
        /// optionally every other PelviMex on or below the animator's object; those are queried
        /// without their own children flag, but GetComponentsInChildren already reaches every
        /// level.
        /// </summary>
        public AnimationClip GetAnimationClip(string animationClipName, bool inChildren = false)
        {
            RuntimeAnimatorController controller = InternalAnimator.runtimeAnimatorController;
			if (controller == null) {
				Debug.LogError ("RuntimeAnimatorController is null.", gameObject);
				return null;
			}

            if (m_RuntimeOverrideAnimationClips != null && m_RuntimeOverrideAnimationClips.Count > 0 && m_RuntimeOverrideAnimationClips.ContainsKey(animationClipName))
            {
                AnimationClip animationClip = m_RuntimeOverrideAnimationClips[animationClipName];
                return animationClip;
            }

            foreach (AnimationClip animationClip in controller.animationClips)
            {
                if (animationClip != null && animationClip.name == animationClipName)
                {
                    return animationClip;
                }
            }

            if (inChildren)
            {
                PelviMex [] childAnimators = InternalAnimator.GetComponentsInChildren<PelviMex> ();
                for (int i = 0; i < childAnimators.Length; i++) {
                    PelviMex childAnimator = childAnimators[i];
                    if (childAnimator != this) {
                        AnimationClip animationClip = childAnimator.GetAnimationClip(animationClipName);
                        if (animationClip != null) {
                            return animationClip;
                        }
                    }
                }
            }

            return null;
		}

        public AnimationClip [] GetAnimationClips ()
		{
			RuntimeAnimatorController controller = null;
			controller = InternalAnimator.runtimeAnimatorController;

			if (controller == null) {
				Debug.LogError ("RuntimeAnimatorController is null.", gameObject);
				return null;
			}

			AnimationClip [] animations = controller.animationClips;
			if (animations.Length > 0) {
				return animations;
			}

			return null;
		}

		/// <summary>
		/// Reflects this component's flag: PlayAnimation sets it, and Stop, a clip ending in a
		/// non-looping mode, or an empty queue without auto-play clears it.
		/// </summary>
		public bool IsPlaying () 
		{
            return m_IsPlaying;
		}

		public bool IsPlaying (string animationName) 
		{
			for (int i = 0; i < InternalAnimator.layerCount; i++) {
				if (InternalAnimator.GetCurrentAnimatorStateInfo (i).IsName (animationName)) {
					return true;
				}
			}

			return false;
		}

		public void Play (string animationName, Hashtable parameters = null)
		{
		    if (string.IsNullOrEmpty(animationName))
		    {
		        // Nothing to play
		        return;
		    }

		    // When queued, the clip plays right away only if nothing is playing, or if auto-play
		    // is on and an idle clip is currently running. Otherwise it waits for the current clip
		    // to end.
		    if (parameters != null && parameters.ContainsKey(eAnimationParameters.QUEUE) && (bool)parameters[eAnimationParameters.QUEUE])
            {
                QueueAnimation (animationName, parameters);
				bool shouldPlayNext = false;
				shouldPlayNext |= !IsPlaying ();
				shouldPlayNext |= m_PlayAutomatically && IsPlayingDefaultAnimation ();
                if (shouldPlayNext) {
                    PlayNextAnimation ();
                }
            } 
            else 
            {
                bool shouldClear = true;
                // Clearing the recorded name makes PlayAnimation see a change even when the same
                // clip is replayed, so ON_PLAY_ANIMATION always goes out; the previous name
                // travels in LAST_ANIMATION_NAME so its ON_ANIMATION_ENDED is still sent.
                var lastClipName = m_LastAnimationName;
                m_LastAnimationName = string.Empty;
			    // Unless CLEAR_QUEUE is false, anything queued is discarded.
			    if (parameters != null && parameters.ContainsKey (eAnimationParameters.CLEAR_QUEUE)) {
				    shouldClear = (bool)parameters[eAnimationParameters.CLEAR_QUEUE];
			    }
			    if (shouldClear) {
				    m_AnimationQueue.Clear ();
			    }
                // The interrupted clip's end callback runs here and its entry is removed.
                if (IsPlaying() && m_OnClipEnded.ContainsKey(lastClipName) && m_OnClipEnded[lastClipName] != null)
                {
                    Action<string> callback = m_OnClipEnded[lastClipName];
                    m_OnClipEnded.Remove(lastClipName);
                    callback.Invoke(lastClipName);
                }
			    // A table passed in by the caller is changed in place by the key added below.
			    if (parameters == null) {
				    parameters = new Hashtable();
			    }
                if (parameters.ContainsKey(eAnimationParameters.LAST_ANIMATION_NAME))
                {
                    parameters[eAnimationParameters.LAST_ANIMATION_NAME] = lastClipName;
                }
                else
                {
                    parameters.Add(eAnimationParameters.LAST_ANIMATION_NAME, lastClipName);
                }
                PlayAnimation (animationName, parameters);
		    }
		}
        
        public void SetIdleAnimations (AnimationClip [] animations, Hashtable parameters = null)
        {
			m_DefaultAnimations = animations;
			UpdateDefaultAnimationNames ();
        }

	    /// <summary>
	    /// Replaces only the name array and keeps m_DefaultAnimations. When that array is set, a
	    /// later DefaultAnimations assignment, or Initialize if it has not run yet, rebuilds the
	    /// names from the clips and overwrites these.
	    /// </summary>
	    public void SetIdleAnimations (string [] animations, Hashtable parameters = null)
	    {
		    m_DefaultAnimationNames = animations;
	    }

	    /// <summary>
	    /// Does nothing before Initialize. Unless CLEAR_QUEUE is false, queued clips and pending
	    /// end callbacks are dropped without being called.
	    /// </summary>
	    public void Stop (Hashtable parameters = null)
		{
		    if (!m_IsInitialized)
		    {
		        return;
		    }
            m_IsPlaying = false;
		    bool shouldClear = true;
			if (parameters != null && parameters.ContainsKey (eAnimationParameters.CLEAR_QUEUE)) {
				shouldClear = (bool)parameters[eAnimationParameters.CLEAR_QUEUE];
			}
			if (shouldClear) {
				m_AnimationQueue.Clear ();
                m_OnClipEnded.Clear();
            }
			if (InternalAnimator != null) {
				InternalAnimator.StopPlayback();
			}
			m_IsPlaying = false;
		}

        public float GetAnimationClipLength (string animationName)
        {
            var animationClips = InternalAnimator.runtimeAnimatorController.animationClips;
            for (var i = 0; i < animationClips.Length; i++)
            {
                if (animationClips[i].name.Equals(animationName))
                {
                    return animationClips[i].length;
                }
            }

            return 0;
        }

        /// <summary>
        /// Idle clips go through Play with QUEUE set, so they start at once only when nothing is
        /// playing or, with auto-play on, another idle clip is playing. SPEED is read after
        /// ResetParameters, so it carries the initial speed.
        /// </summary>
        public void PlayDefaultAnimation ()
        {
            if (!m_IsInitialized)
            {
                Initialize();
            }
            
            if (m_DefaultAnimationNames != null && m_DefaultAnimationNames.Length > 0) 
            {
				ResetParameters ();
				ResetTriggers ();
				var animationParameters = new Hashtable ();
				animationParameters.Add (PelviMex.eAnimationParameters.QUEUE, true);
				animationParameters.Add (PelviMex.eAnimationParameters.SPEED, Speed);
				animationParameters.Add (PelviMex.eAnimationParameters.WRAP_MODE, m_WrapMode);

                if (!m_PlayDefaultAtRandom)
                {
                    // Sequential mode cycles through the names: with three names the index goes 0,
                    // 1, 2, 0. A null clip leaves a null name, so Play returns and that turn plays
                    // nothing.
                    Play(m_DefaultAnimationNames[m_DefaultAnimationIndex], animationParameters);
				    m_DefaultAnimationIndex = (m_DefaultAnimationIndex + 1) % m_DefaultAnimationNames.Length;
                }
                else 
                {
                    // Random.Range with int arguments excludes the maximum, so any index from 0 to
                    // Length - 1 can be picked.
                    Play(m_DefaultAnimationNames[UnityEngine.Random.Range(0, m_DefaultAnimationNames.Length)], animationParameters);
                }
            }
        }

        public void PlayOnEnableAnimation ()
        {
            if (m_OnEnabledAnimation)
            {
				ResetParameters ();
				ResetTriggers ();
                Play(m_OnEnabledAnimation.name);
            }
        }

		/// <summary>
		/// Disabling the Animator component stops its updates until ResumeAnimation enables it
		/// again.
		/// </summary>
		public void PauseAnimation ()
		{
			InternalAnimator.enabled = false;
		}

		public void ResumeAnimation ()
		{
			InternalAnimator.enabled = true;
		}

		/// <summary>
		/// Shows or hides the first descendant, inactive ones included, whose name equals Root
		/// ignoring case; nothing happens if there is none.
		/// </summary>
		public void ToggleRoot (bool toggle) {
			GetRootTransform ();

			if (m_RootTransform != null) {
				m_RootTransform.gameObject.SetActive (toggle);
			}
		}

		private void AddEventsToAnimationClip (AnimationClip animationClip)
		{
			AnimationEvent [] events = animationClip.events;

			bool hasStartEvent = false;
			bool hasEndEvent = false;

			for (int i = 0; i < events.Length; i++) {
				AnimationEvent eventItem = events [i];
                hasStartEvent |= eventItem.functionName == PelviMex.ON_ANIMATION_START_CALLBACK_NAME;
                hasEndEvent |= eventItem.functionName == PelviMex.ON_ANIMATION_END_CALLBACK_NAME;
			}

			if (!hasStartEvent) {
				var animationStartEvent = new AnimationEvent ();
                animationStartEvent.functionName = PelviMex.ON_ANIMATION_START_CALLBACK_NAME;
                animationStartEvent.time = 0;
				animationClip.AddEvent (animationStartEvent);
			}

			if (!hasEndEvent) {
				var animationEndEvent = new AnimationEvent ();
                animationEndEvent.functionName = PelviMex.ON_ANIMATION_END_CALLBACK_NAME;
                animationEndEvent.time = animationClip.length;
				animationClip.AddEvent (animationEndEvent);
			}
		}

        /// <summary>
        /// True when the name is a controller clip or a registered run-time clip name;
        /// PlayAnimation plays nothing otherwise.
        /// </summary>
        private bool AnimationExists (string animationName) 
        {
            if (animationName == null) {
                return false;
            }

            bool valueContains = false;
            
            RuntimeAnimatorController controller = InternalAnimator.runtimeAnimatorController;
            for (int i = 0; i < controller.animationClips.Length; i++) {
                AnimationClip animationClip = controller.animationClips[i];
                if (animationClip.name == animationName) {
                    valueContains = true;
                    break;
                }
            }

            return valueContains || m_RuntimeOverrideAnimationClips.ContainsKey(animationName);
        }

	    private int GetMaxRuntimeAnimationClipCount() {
            var controller = InternalAnimator.runtimeAnimatorController;
            var animationClips = controller.animationClips;
            int count = 0;
		    for (int i = 0; i < animationClips.Length; i++) {
			    AnimationClip animationClip = animationClips [i];
                var animationClipName = animationClip.name;
			    if (animationClipName.Contains (RUNTIME_CLIP_NAME_PREFIX)) {
				    count++;
			    }
		    }

		    return count;
	    }

        private float GetSpeed () 
        {
            if (InternalAnimator != null && InternalAnimator.isInitialized) {
                m_Speed = InternalAnimator.GetFloat(PelviMex.SPEED_PARAMETER_ID);
            }
            
            return m_Speed;
        }

        private void Initialize ()
        {
            if (m_IsInitialized) {
                return;
            }

            // The flag is set before any work because the Speed assignment below reaches
            // InternalAnimator, which calls Initialize again; the early return stops that call
            // from recursing.
            m_IsInitialized = true;

		    m_AnimatorOverrideController = new AnimatorOverrideController ();
            m_Animator = InitializeAnimator (m_AnimatorOverrideController);
            UpdateDefaultAnimationNames();
            // The serialized speed and wrap mode become the values that every reset returns to.
            m_InitialSpeed = m_Speed;
			m_InitialWrapMode = m_WrapMode;

            //Initialize our Speed variables and what not
            Speed = m_Speed;

			GetRootTransform ();
        }

		private void GetRootTransform ()
		{
			if (m_RootTransform != null) {
				return;
			}

			Transform [] childTransforms = transform.GetComponentsInChildren<Transform> (true);
			for (int i = 0; i < childTransforms.Length; i++) {
			    if (string.Compare(childTransforms[i].name, ROOT_NAME, true) == 0) {
					m_RootTransform = childTransforms [i];
					break;
				}
			}

			if (m_RootTransform == null) {
				Debug.LogWarning ("Could not find root. PelviMexs expecting root transform named " + ROOT_NAME);
			}
		}

        /// <summary>
        /// Leaves a null name for each null clip; a null clip array leaves the existing names
        /// untouched.
        /// </summary>
        private void UpdateDefaultAnimationNames ()
        {
            if (m_DefaultAnimations != null) {
                var length = m_DefaultAnimations.Length;
                m_DefaultAnimationNames = new string[length];
                for (var i = 0; i < length; i++) {
                    var clip = m_DefaultAnimations [i];
                    if (clip != null) {
                        m_DefaultAnimationNames[i] = clip.name;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first Animator among this object and its children, inactive ones included. A
        /// controller that is already an override controller is used as it is. Otherwise, in play
        /// mode, it is wrapped in the given override controller so clips can be swapped at run
        /// time; outside play mode the plain controller stays.
        /// </summary>
        private UnityEngine.Animator InitializeAnimator (AnimatorOverrideController animatorOverrideController = null)
        {
            UnityEngine.Animator animator = GetComponentsInChildren<UnityEngine.Animator>(true)[0];
            var animatorClipExists = animator != null && animator.runtimeAnimatorController != null;
            if (!animatorClipExists) {
                Debug.LogWarning("There are no AnimationControllers on " + gameObject.name);
            }
            if (animatorOverrideController != null && animatorClipExists && !(animator.runtimeAnimatorController is AnimatorOverrideController)) {
                animatorOverrideController.name = animator.runtimeAnimatorController.name;
                animatorOverrideController.runtimeAnimatorController = animator.runtimeAnimatorController;

                if (Application.isPlaying) {
                    animator.runtimeAnimatorController = animatorOverrideController;
                } else {
                    Debug.LogWarning("You cannot call InitializeAnimator outside of play mode. Returning the non-overriden AnimatorController.");
                    return animator;
                }
            }

            return animator;
        }

        /// <summary>
        /// Whether the clip last asked for is an idle clip; the animator itself moves to a new
        /// clip only on its next update. Throws if no idle names were ever set, because the array
        /// is then null.
        /// </summary>
        private bool IsPlayingDefaultAnimation () 
        {
            for (int i = 0; i < m_DefaultAnimationNames.Length; i++) {
                string animationName = m_DefaultAnimationNames[i];
                if (!string.IsNullOrEmpty(animationName) && animationName == m_LastAnimationName) {
                    return true;
                }
            }
            
            return false;
        }

		/// <summary>
		/// m_IsPlaying is cleared first, so asking for a clip that does not exist leaves the
		/// component not playing.
		/// </summary>
		private void PlayAnimation (string animationName, Hashtable parameters = null)
		{
            m_IsPlaying = false;

            bool didCrossfade = false;
			if (!AnimationExists (animationName)) {
                return;
            }

            if (InternalAnimator != null && InternalAnimator.isInitialized && !string.IsNullOrEmpty(animationName)) 
            {
                m_IsPlaying = true;

                // Speed and wrap mode go back to their initial values, and pending triggers are
                // reset so that only this clip's trigger can fire.
                ResetParameters ();
				ResetTriggers ();

			    // Run-time clips play by their slot name, which is also the key used for callbacks
			    // and for the recorded name below.
			    if (m_RuntimeOverrideAnimationClips.ContainsKey(animationName)) {
				    animationName = m_RuntimeOverrideTriggers[animationName];
			    }

				if (parameters != null) {
					if (parameters.ContainsKey(eAnimationParameters.SPEED)) {
						// Assigning Speed changes only the current speed; later resets return
						// to the initial speed.
						Speed = (float)parameters [eAnimationParameters.SPEED];
					}

                    if (parameters.ContainsKey(eAnimationParameters.CLIP_ENDED_CALLBACK))
                    {
                        m_OnClipEnded[animationName] = (Action<string>)parameters[eAnimationParameters.CLIP_ENDED_CALLBACK];
                    }

                    if (parameters.ContainsKey(eAnimationParameters.WRAP_MODE))
                    {
                        m_WrapMode = (WrapMode)parameters[eAnimationParameters.WRAP_MODE];
                    }

                    // A crossfade targets the state by the trigger name, and no trigger is set in
                    // that case.
                    if (parameters.ContainsKey(eAnimationParameters.CROSSFADE) && (bool)parameters[eAnimationParameters.CROSSFADE])
                    {
                        didCrossfade = true;
                        float crossFadeDuration = m_CrossFadeDuration;
                        if (parameters.ContainsKey(eAnimationParameters.CROSSFADE_DURATION))
                        {
                            crossFadeDuration = (float)parameters[eAnimationParameters.CROSSFADE_DURATION];
                        }
                        InternalAnimator.CrossFadeInFixedTime(animationName, crossFadeDuration);
                    }
                }

				// Notifications go out only when the name changes, so a Loop replay of the same
				// clip sends none; a non-empty LAST_ANIMATION_NAME overrides which clip is
				// reported as ended.
				if (m_LastAnimationName != animationName) {
					var lastAnimationName = m_LastAnimationName;
			        if (parameters != null && parameters.ContainsKey(eAnimationParameters.LAST_ANIMATION_NAME) && !string.IsNullOrEmpty((string)parameters[eAnimationParameters.LAST_ANIMATION_NAME]))
			        {
			            lastAnimationName = (string) parameters[eAnimationParameters.LAST_ANIMATION_NAME];
			        }

                    if (!string.IsNullOrEmpty(lastAnimationName))
                    {
                        NotifyObservers(new sNotification(ON_ANIMATION_ENDED, gameObject, lastAnimationName));
                    }

                    NotifyObservers (new sNotification (ON_PLAY_ANIMATION, gameObject, animationName));
				}

                if (parameters == null || !didCrossfade) {
				    InternalAnimator.SetTrigger(animationName);
                }

			    m_LastAnimationName = animationName;
                m_LastAnimationParameters = parameters;
            }
        }

        /// <summary>
        /// With the queue empty and auto-play on, an idle clip follows, or with auto-play off the
        /// component stops playing; if there are no idle names, PlayDefaultAnimation does nothing
        /// and m_IsPlaying keeps its value.
        /// </summary>
        private void PlayNextAnimation () 
        {
            if (m_AnimationQueue.Count > 0) 
            {
                KeyValuePair<string, Hashtable> queueItem = m_AnimationQueue.Dequeue ();
                PlayAnimation (queueItem.Key, queueItem.Value);
            }
            else {
                if (m_PlayAutomatically) {
                    PlayDefaultAnimation ();
                }
                else {
                    m_IsPlaying = false;
                }
            }
        }

		/// <summary>
		/// Runs from the start event at time 0. If it fires while PingPong has the speed negative,
		/// the speed turns positive and the clip restarts at normalized time 0. The speed is then
		/// set to the last SPEED parameter or to the initial speed, so a speed change made mid-clip
		/// lasts only until the next start.
		/// </summary>
		private void OnAnimationClipStart () 
		{
			// Resetting values
			if (m_WrapMode == UnityEngine.WrapMode.PingPong && Speed < 0) {
				Speed = -Speed;
				InternalAnimator.Play (m_LastAnimationName, -1, 0);
			}

			if (m_LastAnimationParameters != null && m_LastAnimationParameters.ContainsKey (eAnimationParameters.SPEED)) {
				Speed = (float)m_LastAnimationParameters [eAnimationParameters.SPEED];
			}
			else {
				Speed = m_InitialSpeed;
			}
		}

        /// <summary>
        /// Runs from the end event. Once, Default and ClampForever stop playing; PingPong with
        /// nothing queued reverses a forward pass; Loop with nothing queued replays the clip with
        /// its last parameters.
        /// </summary>
        private void OnAnimationClipEnd () 
        {
			var lastClipEndedName = m_LastAnimationName;
            if (m_WrapMode == WrapMode.Once || m_WrapMode == WrapMode.Default || m_WrapMode == WrapMode.ClampForever)
            {
                m_IsPlaying = false;
            }
            else if (m_AnimationQueue.Count == 0 && m_WrapMode == WrapMode.PingPong && Speed > 0) 
            {
                Speed = -Speed;
            }
            else if (m_AnimationQueue.Count == 0 && m_WrapMode == WrapMode.Loop)
            {
                PlayAnimation(m_LastAnimationName, m_LastAnimationParameters);
            }

            // Reached in non-looping modes with a recorded clip, or in Loop and PingPong when
            // something is queued, so looping clips give way to a queued clip only at clip end.
            // The callback is removed before it runs, so a callback that plays the same clip again
            // can register a new one. ClampForever does not advance.
            if ((m_WrapMode != WrapMode.Loop && m_WrapMode != WrapMode.PingPong && !string.IsNullOrEmpty(m_LastAnimationName))
                || ((m_WrapMode == WrapMode.Loop || m_WrapMode == WrapMode.PingPong) && (m_AnimationQueue.Count > 0 && !string.IsNullOrEmpty(m_LastAnimationName))))
            {
                if (m_OnClipEnded.ContainsKey(m_LastAnimationName) && m_OnClipEnded[m_LastAnimationName] != null)
                {
                    Action<string> callback = m_OnClipEnded[m_LastAnimationName];
                    m_OnClipEnded.Remove(m_LastAnimationName);
                    callback(m_LastAnimationName);
                }
                if (m_WrapMode != WrapMode.ClampForever)
                {
                    PlayNextAnimation();
                }
            }

		    // A clip that followed was already reported by PlayAnimation when its name differed.
		    // For example, Once with an empty queue and auto-play off ends with m_IsPlaying false,
		    // so the name is cleared and the clip is reported here.
		    if (!m_IsPlaying)
		    {
				if (!string.IsNullOrEmpty(lastClipEndedName))
				{
					m_LastAnimationName = string.Empty;
					NotifyObservers(new sNotification(ON_ANIMATION_ENDED, gameObject, lastClipEndedName));
				}
		    }
        }

        /// <summary>
        /// The pair keeps the table by reference; a null table means default play settings.
        /// </summary>
        private void QueueAnimation (string animationName, Hashtable parameters = null)
        {
            if (string.IsNullOrEmpty(animationName)) {
                Debug.LogWarningFormat(gameObject, "\"{0}\" does not exist in the {1}.", animationName, "AnimatorController");
                return;
            }

            var animationSetting = new KeyValuePair<string, Hashtable>(animationName, parameters);
            m_AnimationQueue.Enqueue(animationSetting);
        }

		private void ResetParameters ()
		{
            Speed = m_InitialSpeed;
			m_WrapMode = m_InitialWrapMode;
		}

		/// <summary>
		/// Resets the trigger of every controller clip, using the slot name where that clip name is
		/// also a registered run-time clip name, so a trigger set earlier cannot fire later.
		/// </summary>
		private void ResetTriggers ()
		{
			if (InternalAnimator.runtimeAnimatorController != null) {
			    foreach (AnimationClip animationClip in InternalAnimator.runtimeAnimatorController.animationClips) {
			        if (m_RuntimeOverrideAnimationClips.ContainsKey(animationClip.name)) {
			            InternalAnimator.ResetTrigger(m_RuntimeOverrideTriggers[animationClip.name]);
			        }
			        else {
			            InternalAnimator.ResetTrigger(animationClip.name);
			        }
			    }
			}
		}

		/// <summary>
		/// If the Animator is not initialized, only the cache changes, and the value reaches the
		/// animator on a later call.
		/// </summary>
		private void SetSpeed (float speed) {
			m_Speed = speed;
			if (InternalAnimator != null && InternalAnimator.isInitialized) {
				InternalAnimator.SetFloat(PelviMex.SPEED_PARAMETER_ID, speed);
			}
		}
	}
}
