/*
 * Fills the pony info box. It looks up the pony's element to pick the colour ramp and sets the
 * special-ability title key. It then builds the description from the localized ability text,
 * formatted by the pony's special-ability data when one exists, followed by the element's
 * localized most-effective line.
 */
using System.Collections.Generic;
using PocketPonies.Challenge.SpecialAbility;
using UnityEngine;

namespace PocketPonies.ChallengePrep {

	public class PonyInfoBox : BaseInfoBox {

		private const string SPECIAL_NAME_FORMAT = "SPECIAL_NAME_{0}";
		private const string SPECIAL_DESC_FORMAT = "SPECIAL_DESC_{0}";
		private const string MOST_EFFECTIVE_FORMAT = "MOST_EFFECTIVE_{0}";
		/// <summary>
		/// Puts a blank line between the ability description and the element highlight.
		/// </summary>
		private const string FULL_DESC_FORMAT = "{0}\n\n{1}";

		private ePocketPonyId m_PonyId;
		private eElementId m_ElementId = eElementId.NONE;

		protected override eElementId ColourRampElementId {
			get { return m_ElementId; }
		}

		public void Initialize(ePocketPonyId ponyId, Dictionary<Material, Material> sharedMaterials) {
			m_PonyId = ponyId;

			PocketPonyData ponyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(m_PonyId);
			m_ElementId = ponyData.Element;

			// Localization keys use the stripped id, while the ability lookup below still uses the
			// full m_PonyId.
			string strippedPonyId = ePocketPonyId.StrippedPonyId(m_PonyId);
			m_SpecialTitle.SetKey(string.Format(SPECIAL_NAME_FORMAT, strippedPonyId));

			string specialAbilityDescription = GetSpecialAbilityDescription(strippedPonyId);
			string localizedHighlightText = LocalizationManager.Instance.GetLocalizedString(string.Format(MOST_EFFECTIVE_FORMAT, m_ElementId));

			m_SpecialDesc.UpdateText(string.Format(FULL_DESC_FORMAT, specialAbilityDescription, localizedHighlightText));
			ColourRampSprites(sharedMaterials);
			SetTextColors();
		}

		private string GetSpecialAbilityDescription(string ponyId) {
			string specialDesciption = LocalizationManager.Instance.GetLocalizedString(string.Format(SPECIAL_DESC_FORMAT, ponyId));
			SpecialAbilityData ponyAbility = Singleton<SpecialAbilityDataManager>.Instance.GetPonySpecialAbility(m_PonyId);
			// Without ability data, the localized text is used unformatted.
			if (ponyAbility != null) {
				specialDesciption = ponyAbility.FormatDescription(specialDesciption);
			}
			return specialDesciption;
		}
	}
}
