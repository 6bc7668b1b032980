/*
 * A wall that pays out up to NumRewards currency rewards, one per projectile hit, and still passes
 * every hit on to normal wall handling. Each paying hit fires a currency-collected event with the
 * reward type and amount, runs the counter and other collection effects, and triggers the damage
 * effects. The effects reset themselves through OnCollectionEffectDone. When the last reward is
 * taken, the sprite and hit sound set switch from full to empty.
 */
using System;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;
using System.Collections.Generic;

namespace PocketPonies.Challenge.GamePieces
{
	public class RewardWall : RewardWall<RewardWallData>
	{
		public RewardWall() : base() { }
	}
	public class RewardWall<T> : Wall<T> where T : RewardWallData
	{
		//on full
		[Header("On Full")]
		[SerializeField]
		Renderer m_FullSprite;
		[SerializeField]
		AudioClip[] m_HitSFXsOnFull;

		//on empty
		[Header("On Empty")]
		[SerializeField]
		Renderer m_EmptySprite;
		[SerializeField]
		AudioClip[] m_HitSFXsOnEmpty;

		//reward
		[Header("Reward")]
		[SerializeField]
		CounterCollectionEffect m_CounterCollectionEffect;
		[SerializeField]
		List<CollectionEffect> m_OtherCollectionEffects;

		//other
		int m_NumRewardsLeft;
		
		public RewardWall() : base() { }
	    
		public override void Initialize( GameBoardInfo gameBoardInfo, GamePieceLevelInfo gamePieceLevelInfo )
		{
			base.Initialize( gameBoardInfo, gamePieceLevelInfo );
			// Reset on every Initialize, so a reused wall pays out its full count again.
			m_NumRewardsLeft = m_Data.NumRewards;
			m_CounterCollectionEffect.Initialize( m_Data.RewardAmount );
			for( int i = 0; i < m_OtherCollectionEffects.Count; i++ )
			{
				m_OtherCollectionEffects[i].Initialize();
			}
			ToggleSprites( true );
		}

		public override bool HandleCollision(IProjectile projectile, Vector2 hit)
		{
			// Hits after the rewards run out pay nothing but still reach base collision handling.
			if ( m_NumRewardsLeft > 0 )
			{
				m_NumRewardsLeft--;
				// RewardType is a type name resolved on each paying hit. The true flag sent with
				// the event tells the special ability controller not to credit this as XP to a
				// pony.
				Type rewardType = Type.GetType( m_Data.RewardType );
				GameEvents.Fire( GameEvent.OnCurrencyCollected, rewardType, (float)m_Data.RewardAmount, true );
				m_CounterCollectionEffect.Collect( OnCollectionEffectDone );
				for ( int i = 0; i < m_OtherCollectionEffects.Count; i++ )
				{
					m_OtherCollectionEffects[i].Collect( OnCollectionEffectDone );
				}
				for ( int i = 0; i < m_DamageEffects.Length; i++ )
				{
					m_DamageEffects[i].OnHit( false );
				}
				if ( m_NumRewardsLeft == 0 )
				{
					ToggleSprites( false );
				}
			}
			return base.HandleCollision( projectile, hit );
		}

		void OnCollectionEffectDone()
		{
			m_CounterCollectionEffect.Initialize();
			for ( int i = 0; i < m_OtherCollectionEffects.Count; i++ )
			{
				m_OtherCollectionEffects[i].Initialize();
			}
		}

		void ToggleSprites( bool hasBits )
		{
			m_EmptySprite.enabled = !hasBits;
			m_FullSprite.enabled = hasBits;
			// Swaps the base hit sound list, so later hits sound like the full or the empty state.
			m_HitSFXs = hasBits ? m_HitSFXsOnFull : m_HitSFXsOnEmpty;
		}
	}
}
