/*
 * A pickup that fixes its currency type to XP currency before base setup and takes its value from
 * the currency manager's amount for its pack name and that type.
 */
using PigeonCoopToolkit.Utillities;
using System;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.Challenge.GamePieces
{
	public class XPOrb : Pickup
	{
		static readonly Type XP_CURRENCY = typeof( XPCurrency );
		
		public XPOrb() { }
	
		public override void Initialize( GameBoardInfo gameBoardInfo, GamePieceLevelInfo gamePieceLevelInfo )
		{
			m_CurrencyType = XP_CURRENCY;
			base.Initialize( gameBoardInfo, gamePieceLevelInfo );
		}
	    
		protected override void SetValue()
		{
			base.SetValue();
			m_Value = Singleton<PocketPonyCurrencyManager>.Instance.GetCurrencyAmount( m_PackName, m_CurrencyType );
		}
	}
}
