/*
 * Drives the visuals and the pony boost for a challenge-prep slot that accepts boost items.
 * Assigning an item equips it: the spotlight takes that boost's light colour, the equip animation
 * plays, only the matching effect animation is switched on, its equip sound plays, and the boost
 * is applied to the pony. Unassigning goes back to the default light and applies NONE. While an
 * item is dragged nearby, the pony slot is moved and scaled by how close it is. Effects are looked
 * up by boost type in an inspector array.
 */
using TelraTia.CyteTec;
using UnityEngine;

namespace PocketPonies.ChallengePrep {
	public class ChallengePrepBoostSlot : ChallengePrepItemSlot {

		private static readonly Vector3 HOVER_MAX_SCALE = new Vector3(1.15f, 1.15f, 1f);
		private static readonly Vector3 HOVER_POSITION = new Vector3(0, -40f, 0f);
		private const string LOCALIZED_KEY_FORMAT = "BOOST_{0}";
		private readonly Color32 DEFAULT_LIGHT_COLOR = new Color32(255, 251, 211, 255);

#pragma warning disable 649 // Suppress "field never assigned" warning here
		[SerializeField]
		private PocketPonySlot m_PonySlot;

		[SerializeField]
		private BoostablePocketPony m_BoostablePony;

		[SerializeField]
		private BoostEffects[] m_BoostEffects;
#pragma warning restore 649

		public BoostablePocketPony BoostablePony {
			get {
				return m_BoostablePony;
			}
		}

		void Awake() {
			// Every slot starts unequipped, so no effect animation or tinted light shows before an
			// item is assigned.
			UnequipBoost();
		}

		public override void Assigned() {
			base.Assigned();
			EquipBoost(ItemInSlot.ItemId);
			m_BoostablePony.ApplyBoost(ItemInSlot.ItemId);
		}

		public override void Unassigned() {
			base.Unassigned();
			UnequipBoost();
			m_BoostablePony.ApplyBoost(eBoostType.NONE);
		}

		public override void OnHovering(bool isInDropRange, float proximityRatio) {
			base.OnHovering(isInDropRange, proximityRatio);
			m_BoostablePony.IsInDropRange = isInDropRange;
			// LerpUnclamped maps a proximityRatio of 0 to HOVER_POSITION and HOVER_MAX_SCALE, and
			// 1 to rest. A ratio of 0.5 gives y -20 and scale 1.075, and ratios outside 0..1
			// overshoot.
			m_PonySlot.transform.localPosition = Vector3.LerpUnclamped(HOVER_POSITION, Vector3.zero, proximityRatio);
			m_PonySlot.transform.localScale = Vector3.LerpUnclamped(HOVER_MAX_SCALE, Vector3.one, proximityRatio);
		}

		private void EquipBoost(eBoostType boostType) {
			SetSpotlightColor(eBoostType.BOOST_LIGHT_COLOURS[boostType]);
			m_PonySlot.PlayBoostEquipAnimation();

			// Every effect is switched off before the chosen one is switched on, so only one boost
			// animation plays at a time.
			StopAllBoostAnimations();
			SetVFXActive(boostType, true);
			AudioManager.Instance.PlaySFX(GetBoostEffect(boostType).EquipSound);
		}

		private void UnequipBoost() {
			SetSpotlightColor(DEFAULT_LIGHT_COLOR);
			m_PonySlot.PlayBoostUnequipAnimation();
			StopAllBoostAnimations();
		}

		private void SetSpotlightColor(Color color) {
			m_PonySlot.SetSpotlightColor(color);
		}

		private BoostEffects GetBoostEffect(eBoostType boostType) {
			foreach (BoostEffects vfx in m_BoostEffects) {
				if ((object)vfx.BoostType == (object)boostType) {
					return vfx;
				}
			}
			return null;
		}

		private void SetVFXActive(eBoostType boostType, bool isActive) {
			GetBoostEffect(boostType).SetAnimationActive(isActive);
		}

		private void StopAllBoostAnimations() {
			foreach (BoostEffects effect in m_BoostEffects) {
				SetVFXActive(effect.BoostType, false);
			}
		}

		[System.Serializable]
		private class BoostEffects {
#pragma warning disable 649 // Suppress "field never assigned" warning here
			[SerializeField]
			private PelviMex m_animation;
			[SerializeField]
			private AudioClip m_EquipSound;

			[TypeSafeEnum(typeof(eBoostType))]
			[SerializeField]
			private string m_BoostType = eBoostType.NONE;
#pragma warning restore 649

			public eBoostType BoostType {
				get {
					return m_BoostType;
				}
			}

			public void SetAnimationActive(bool isActive) {
				if (m_animation != null) {
					m_animation.ToggleRoot(isActive);
				}
			}

			public AudioClip EquipSound {
				get {
					return m_EquipSound;
				}
			}
		}
	}
}
