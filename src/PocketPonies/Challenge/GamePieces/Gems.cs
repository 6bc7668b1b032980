/*
 * A pickup that fixes its currency type to gem currency before base setup, then replaces the base
 * value with the gem pack cost for its pack name.
 */
using PigeonCoopToolkit.Utillities;
using System;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.Challenge.GamePieces
{
	public class Gems : Pickup
	{
		private static readonly Type GEM_CURRENCY = typeof(GemCurrency);

		public Gems() { }
	
		public override void Initialize( GameBoardInfo gameBoardInfo, GamePieceLevelInfo gamePieceLevelInfo )
		{
			// Set before base.Initialize so the type is already in place while base setup runs.
			m_CurrencyType = GEM_CURRENCY;
			base.Initialize( gameBoardInfo, gamePieceLevelInfo );
		}
		protected override void SetValue()
		{
			base.SetValue();
			m_Value = GemCurrencyManager.GetPackAmountCost( m_PackName );
		}
	}
}
