/*
 * A damageable wall that is removed once it is dead. Invincible walls get no health bar and play a
 * hit sound on every collision. When a Shine is assigned, activation starts a timer with a random
 * duration from m_ShineTime. When the timer fires the shine starts, and each finished shine
 * restarts the timer with a new random time, so shines repeat until deactivation stops the timer.
 */
using UnityEngine;
using TelraTia.ControllerBase;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.Challenge.GamePieces
{
	public class Wall : Wall<WallData>
	{
		public Wall() : base() { }
	}
	public class Wall<T> : Damageable<T>, IWall where T : WallData 
	{
		[Header ("Wall")]
		[SerializeField]
		Shine m_Shine;
		[SerializeField]
		MinMaxFloat m_ShineTime;
		/// <summary>
		/// Only ticked from UpdateGamePiece when a Shine is assigned, and its callback is set on
		/// first initialization.
		/// </summary>
		Timer m_ShineTimer = new Timer( 0.0f, false );
		
		public Wall() : base() { }

		public override void UpdateGamePiece()
		{
			base.UpdateGamePiece();
			if ( m_Shine != null )
			{
				m_ShineTimer.Update();
			}
		}

		public override void AssignHealthBar( HealthBar healthBar )
		{
			if ( !m_Data.IsInvincible )
			{
				base.AssignHealthBar( healthBar );
			}
		}

		public override bool HandleCollision( IProjectile projectile, Vector2 hit )
		{
			if ( m_Data.IsInvincible )
			{
				// Invincible walls still go on to base collision handling after the sound.
				PlayHitSFX();
			}
			return base.HandleCollision( projectile, hit );
		}
		protected override void OnFirstInitialization( GameBoardInfo gameBoardInfo )
		{
			base.OnFirstInitialization( gameBoardInfo );
			if ( m_Shine != null )
			{
				m_ShineTimer.m_OnDone = OnShineTimerDone;
			}
		}
		protected override void OnActivated( bool modifyBehaviourState = true )
		{
			base.OnActivated( modifyBehaviourState );
			if ( m_Shine != null )
			{
				m_ShineTimer.Start( m_ShineTime.GetRandomValue() );
			}
		}
		protected override void OnDeactivated( bool modifyBehaviourState = true )
		{
			base.OnDeactivated( modifyBehaviourState );
			if ( m_Shine != null )
			{
				m_ShineTimer.Stop();
			}
		}
		protected override void OnHealthUpdateDone()
		{
			base.OnHealthUpdateDone();
			if ( IsDead )
			{
				OnRemoved();
			}
		}

		void OnShineTimerDone()
		{
			if ( m_Shine != null )
			{
				m_Shine.StartShine( 0.0f, OnShineDone );
			}
		}
		void OnShineDone()
		{
			m_ShineTimer.Start( m_ShineTime.GetRandomValue() );
		}
	}
}
