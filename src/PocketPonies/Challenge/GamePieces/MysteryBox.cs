/*
 * A pickup that keeps its currency type and its mystery box tier in step. Initialize fills in a
 * missing currency type from the serialized tier. ParseParameters works the other way, deriving
 * the tier from the currency type's name. SetValue then reads the pack amount for the pack name
 * and tier.
 */
using TelraTia.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.Challenge.GamePieces
{
	public class MysteryBox : Pickup 
	{
		[Header( "MysteryBox Info" )]
		[TypeSafeEnum( typeof( eMysteryBoxType ) )]
		[SerializeField] protected string m_Type = (string)eMysteryBoxType.COMMON;

		public MysteryBox() { }

		public override void Initialize( GameBoardInfo gameBoardInfo, GamePieceLevelInfo gamePieceLevelInfo )
		{
			// A currency type that is already set is kept, and a tier that is not in the
			// dictionary leaves it null.
			if ( m_CurrencyType == null && MysteryBoxCurrencyManager.CURRENCY_DICTIONARY.ContainsKey( (eMysteryBoxType)m_Type ) )
			{
				m_CurrencyType = MysteryBoxCurrencyManager.CURRENCY_DICTIONARY[(eMysteryBoxType)m_Type];
			}
			base.Initialize( gameBoardInfo, gamePieceLevelInfo );
		}

		public override void CopyFrom( GamePieceBase gamePiece )
		{
			base.CopyFrom( gamePiece );
			MysteryBox mysteryBoxCopy = gamePiece as MysteryBox;
			if ( mysteryBoxCopy != null )
			{
				// Only another MysteryBox carries a tier; for any other piece, only the base
				// fields are copied.
				m_Type = mysteryBoxCopy.m_Type;
			}
		}
		protected override void ParseParameters( Dictionary<string, object> parameters )
		{
			base.ParseParameters( parameters );
			// Strips the Currency suffix from the type name, so a type named XCurrency yields X,
			// which is then mapped to a tier.
			string assetClassName = m_CurrencyType.Name.Replace( "Currency", string.Empty );
			m_Type = EnumExtensions.AssetNameToEnum<string, eMysteryBoxType>( assetClassName );
		}
		protected override void SetValue()
		{
			base.SetValue();
			m_Value = MysteryBoxCurrencyManager.GetPackAmount( m_PackName, (eMysteryBoxType)m_Type );
		}
	}
}
