using UnityEngine;

namespace PocketPonies.ChallengePrep {

	public class CPScrollDataItemBoost : ScrollDataItem {
		private CPSaddlebagBoost m_Boost;

		public override string ItemId {
			// Reads from the boost component, so it is valid only after Awake; the setter stores
			// on the base but the getter ignores it.
			get { return m_Boost.Key; } // Key is same as boost type string
			set {
				base.ItemId = value;
			}
		}

// Unity Functions
		void Awake() {
			m_Boost = GetComponent<CPSaddlebagBoost>();
			m_ToBeDisplayed = gameObject;
		}
	}
}
