/*
 * Shows one boost bottle and its "x{count}" counter, taking the count from BoostCurrencyManager
 * for the boost key. The bottle animator, its idle and empty clip names, and an optional shadow
 * renderer are found lazily under the anchor on first use. An idle clip plays while the count is
 * above zero and an empty clip otherwise. IncrementBoostCount and DecrementBoostCount change only
 * the local count and text, while RefreshCount rereads the funds and replays the animation.
 */
using System;
using UnityEngine;
using TelraTia.CyteTec;
using PocketPonies.Utilities;
using TMPro;

[Serializable]
public class SaddlebagBoost : Subject
{
	#region Nested Class

	/// <summary>
	/// Carries the bottle animation and its shadow. The shadow may be null when no shadow child
	/// exists.
	/// </summary>
	[Serializable]
	public struct sBoostWrapper
	{
		[SerializeField]
		public PelviMex BottleAnimation;
		[SerializeField]
		public Renderer BottleShadow;
	}

	#endregion

	#region Constants

	private const string COUNTER_PREFIX = "x";
	private const string COUNTER_FORMAT = "x{0}";
	private const string ANIM_NAME_BOTTLE_IDLE = "_Idle";
	private const string ANIM_NAME_BOTTLE_EMPTY = "_Empty";
	private const string ANIM_SHADOW_TRANSFORM = "_Shadow_child";

	#endregion Constants

	#region Unity Members

	[SerializeField, TypeSafeEnum(typeof(eBoostType))]
	protected string m_Key;

	[SerializeField]
	protected Transform m_BottleAnchor;
	/// <summary>
	/// Filled lazily by InitializeBottleAnimator from the first PelviMex under the anchor, so
	/// every caller that touches it initializes first.
	/// </summary>
	private PelviMex m_BottleAnimation;//This will get initialized.
	/// <summary>
	/// Stays null when no transform under the anchor has a name containing the shadow suffix.
	/// </summary>
	private Renderer m_BottleShadow;

	[SerializeField]
	private TextMeshPro m_Counter;

	#endregion

	#region Fields
	/// <summary>
	/// Local copy of the funds, set in Start and by RefreshCount. Increment and decrement change
	/// only this copy.
	/// </summary>
	private int m_BoostAmount;

	private string m_IdleAnimationName = String.Empty;
	private string m_EmptyAnimationName = String.Empty;

	private System.Collections.Hashtable m_AnimationParams = new System.Collections.Hashtable();

	#endregion

	#region Properties

	public eBoostType Key
	{
		get { return (eBoostType)m_Key; }
	}

	public int CurrentBoostAmount
	{
		get { return m_BoostAmount; }
	}

	public GameObject MainAsset
	{
		get { return m_BottleAnimation.gameObject; }
	}

	#endregion

	#region Unity's Message Pump

	private void Start()
	{
		InitializeBottleAnimator();
		m_BoostAmount = GetAmount();
	}

	#endregion

	#region Public Methods

	public sBoostWrapper CreateBoostWrapper()
	{
		InitializeBottleAnimator();

		sBoostWrapper content = new sBoostWrapper()
		{
			BottleAnimation = m_BottleAnimation,
			BottleShadow = m_BottleShadow,
		};

		return content;
	}

	/// <summary>
	/// Pass true to redraw with the current local count without reading the funds again.
	/// </summary>
	public void RefreshCount(bool onlyVisual = false)
	{
		if (!onlyVisual)
		{
			m_BoostAmount = GetAmount();
		}

		UpdateVisuals();
	}

	public void IncrementBoostCount()
	{
		++m_BoostAmount;
		UpdateText();
	}

	public void DecrementBoostCount()
	{
		--m_BoostAmount;
		UpdateText();
	}

	/// <summary>
	/// Virtual, so a derived type can replace the source of the count.
	/// </summary>
	public virtual int GetAmount()
	{
		return BoostCurrencyManager.GetFundsAmount((eBoostType)m_Key);
	}

	public void EnableBottle(bool isEnabled)
	{
		InitializeBottleAnimator();

		m_BottleAnimation.ToggleRoot(isEnabled);
	}

	public void EnableShadow(bool isEnabled)
	{
		InitializeBottleAnimator();

		if (m_BottleShadow != null)
		{
			m_BottleShadow.enabled = isEnabled;
		}
	}

	#endregion Public Methods

	#region Private Methods

	protected virtual void UpdateVisuals()
	{
		PlayBottleAnimation(m_BoostAmount > 0);
		UpdateText();
	}

	/// <summary>
	/// Calls SetActive only when the state actually changes.
	/// </summary>
	protected void EnableCounterText(bool isActive)
	{
		if (m_Counter.gameObject.activeSelf != isActive)
		{
			m_Counter.gameObject.SetActive(isActive);
		}
	}

	private void PlayBottleAnimation(bool isIdle)
	{
		InitializeBottleAnimator();

		if (isIdle)
		{
			m_BottleAnimation.Play(m_IdleAnimationName, m_AnimationParams);
		}
		else
		{
			m_BottleAnimation.Play(m_EmptyAnimationName, m_AnimationParams);
		}
	}

	/// <summary>
	/// Does nothing once the animator is found. The anchor falls back to this transform. If several
	/// clips contain the same suffix, the last one wins, and if none match, the name stays empty.
	/// </summary>
	private void InitializeBottleAnimator()
	{
		if (m_BottleAnimation == null)
		{
			if (m_BottleAnchor == null)
			{
				m_BottleAnchor = transform;
			}
			m_BottleAnimation = m_BottleAnchor.GetComponentInChildren<PelviMex>(true);
			m_BottleAnimation.PlayAutomatically = false;

			m_AnimationParams.Add(PelviMex.eAnimationParameters.WRAP_MODE, WrapMode.Loop);

			AnimationClip[] clips = m_BottleAnimation.GetAnimationClips();
			for (int c = 0; c < clips.Length; c++)
			{
				if (clips[c].name.Contains(ANIM_NAME_BOTTLE_IDLE))
				{
					m_IdleAnimationName = clips[c].name;
				}
				else if (clips[c].name.Contains(ANIM_NAME_BOTTLE_EMPTY))
				{
					m_EmptyAnimationName = clips[c].name;
				}
			}

			Transform shadow = null;
			TransformUtilities.FindTransformContainingName(ANIM_SHADOW_TRANSFORM, m_BottleAnchor, ref shadow, false, false);
			if (shadow != null)
			{
				m_BottleShadow = shadow.GetComponent<Renderer>();
			}
		}
	}

	private void UpdateText()
	{
		// A count of 3 produces "x3".
		m_Counter.text = String.Format(COUNTER_FORMAT, m_BoostAmount.ToString());
	}

	#endregion Private Methods
}
