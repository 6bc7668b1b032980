/*
 * Popup that shows a pony's special-ability box, a boost's info box, or both, chosen by which keys
 * appear in the parameters passed on load. Both boxes share one dictionary of cloned materials,
 * which this view destroys on teardown. Once the popup has opened, it may show a first-time panel
 * and, through that panel's callback, a ripple hint. Closing stops the hint and hides the panel.
 */
using System.Collections.Generic;
using PocketPonies.ChallengePrep.FTUX;
using UnityEngine;

namespace PocketPonies.ChallengePrep {

	public class ChallengePrepInfoView : PopupView {

		public const string PARAM_PONY_ID = "PonyId";
		public const string PARAM_BOOST_TYPE = "BoostType";

		private const string FTUX_RIPPLE_HINT = "InfoBoxRippleHint";

		private const float VISUAL_FTUX_POSITION = -335f;

#pragma warning disable 649 // Suppress "field never assigned" warning here
		[SerializeField]
		[Header("Info Boxes")]
		private PonyInfoBox m_PonyInfo;
		[SerializeField]
		private BoostInfoBox m_BoostInfo;
#pragma warning restore 649

		[TypeSafeEnum(typeof(ePocketPonyId))]
		[Header("DEBUGGING")]
		[SerializeField]
		private string m_PonyId = ePocketPonyId.NONE;

		[TypeSafeEnum(typeof(eBoostType))]
		[SerializeField]
		private string m_BoostType = eBoostType.NONE;

		/// <summary>
		/// Maps source materials to the clones made by the info boxes; this view owns the clones
		/// and destroys them in OnDestroy.
		/// </summary>
		private Dictionary<Material, Material> m_SharedMaterials = new Dictionary<Material, Material>();

		protected override void OnDestroy() {
			base.OnDestroy();

			// Clean up cloned materials that we are responsible for destroying.
			// Copy keys in case we modify the dictionary while iterating.
			List<Material> keys = new List<Material>(m_SharedMaterials.Keys);
			for (int i = 0; i < keys.Count; ++i) {
				Destroy(m_SharedMaterials[keys[i]]);
				m_SharedMaterials[keys[i]] = null;
			}
			m_SharedMaterials.Clear();
		}

		public override void OnViewLoaded(Dictionary<string, object> parameters) {
			// Both ids are reset first, so a key missing from the parameters leaves its box
			// uninitialised and its id at NONE, which OnPopupViewOpened then checks.
			m_PonyId = ePocketPonyId.NONE;
			m_BoostType = eBoostType.NONE;

			if (parameters.ContainsKey(PARAM_PONY_ID)) {
				m_PonyId = parameters[PARAM_PONY_ID].ToString();
				m_PonyInfo.Initialize(m_PonyId, m_SharedMaterials);
			}

			if (parameters.ContainsKey(PARAM_BOOST_TYPE)) {
				m_BoostType = parameters[PARAM_BOOST_TYPE].ToString();
				m_BoostInfo.Initialize(m_BoostType, m_SharedMaterials);
			}

			// The base is called after the boxes are initialised; it sets up the bounce effect
			// that later triggers OnPopupViewOpened.
			base.OnViewLoaded(parameters);
		}

		protected override void StartClosingSequence() {
			SingletonComponent<HintManager>.Instance.StopHint(FTUX_RIPPLE_HINT);
			SingletonComponent<VisualFtuxManager>.Instance.Hide();
			base.StartClosingSequence();
		}

		protected override void OnPopupViewOpened() {
			base.OnPopupViewOpened();
			if (SaveManager.Instance.ChallengePrepSpecialInfoFTUX && m_PonyId != ePocketPonyId.NONE) {
				System.Action startHintCallback = StartHint;
				SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, "FTUX_SPECIAL_INFO_POPUP", VISUAL_FTUX_POSITION, null, null, null, GameEvent.FTUX_SpecialInfoPopup, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT, startHintCallback);
				SingletonComponent<VisualFtuxManager>.Instance.DisableSwallowTouches();
			}
			if (m_BoostType != eBoostType.NONE) {
				// The boost tutorial panel appears only while its save flag is set and only for
				// the one boost type the selection prompt uses for the tutorial. Touches stay off
				// until StartHint runs.
				if (SaveManager.Instance.ChallengePrepBoostFTUX && m_BoostType == BoostSelectionPrompt.FTUX_BOOST_TYPE) {

					//disable normal touches while start hint is showing
					SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
					System.Action startBoostHint = StartHint;
					SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, "BOOST_INFO_HEALTH", VISUAL_FTUX_POSITION, null, null, null, GameEvent.FTUX_SpecialInfoPopup, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT, startBoostHint, m_BoostType);
					SingletonComponent<VisualFtuxManager>.Instance.DisableSwallowTouches();
				} else {
					//this will happen if the player already did the FTUX or they select the boost to inspect. The FTUX will start the hint.
					GameEvents.Fire(GameEvent.FTUX_SpecialInfoPopup, this, null, m_BoostType);
				}
			}
		}

		private void StartHint() {
			// Unity's overloaded null check is false once this component is destroyed, so a late
			// callback does nothing.
			if (this != null) {
				SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
				SingletonComponent<HintManager>.Instance.PlayRippleHint(FTUX_RIPPLE_HINT, Vector3.zero, HintRippleController.RippleLayers.GUI_ABOVE, 5f, null, "GUI");
			}
		}
	}
}
