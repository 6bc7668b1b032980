/*
 * Routes all three sprite switches, main, icon and secondary, through
 * SafeMaterialUIButton.SafeMaterialSwitch instead of the base behaviour.
 */
using UnityEngine;

namespace PocketPonies.ChallengePrep {
	public class SpecialInfoButton : TwoSpriteUIButton {
		public override void SwitchSprite(string name) {
			SafeMaterialUIButton.SafeMaterialSwitch(m_Sprite, name);
		}

		public override void SwitchIconSprite(string name) {
			SafeMaterialUIButton.SafeMaterialSwitch(m_IconSprite, name);
		}

		protected override void SetSecondarySprite(string spriteName) {
			SafeMaterialUIButton.SafeMaterialSwitch(m_SecondarySprite, spriteName);
		}
	}
}
