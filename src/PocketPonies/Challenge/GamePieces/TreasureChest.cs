/*
 * A damageable chest that opens and spawns a pickup once its health runs out.
 * OnFirstInitialization finds the animator and the item anchor under it. Initialize plays the
 * closed idle clip with its animation events removed and clears the opening flag. On death, the
 * chest disables its components, schedules the item spawn at the anchor SPAWN_DELAY seconds later,
 * and plays the opening clip, whose end callback removes the chest. A pending spawn is cancelled
 * if the chest is destroyed first, and pause and resume are passed on to the animator.
 */
using TelraTia.CyteTec;

//pigeon coop
using PigeonCoopToolkit.Utillities;

//unity
using UnityEngine;
using System.Collections;

//pocket ponies
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Utilities;

namespace PocketPonies.Challenge.GamePieces
{
	public class TreasureChest : TreasureChest<TreasureChestData>
	{
		public TreasureChest() : base() { }
	}

	public class TreasureChest<T> : Damageable<T> where T : TreasureChestData
	{
		const string ANIM_NAME_IDLE = "Chest_Closed";
		const string ANIM_NAME_OPEN = "Chest_Animation";
		const string ITEM_ANCHOR = "ItemAnchor_child";

		const float SPAWN_DELAY = 0.3f;

		PelviMex m_Animator;
		bool m_IsOpeningStarted = false;
		Transform m_SpawnedItemAnchor;

		/// <summary>
		/// A value of -1 means no spawn is pending. DelayedItemSpawn sets it back to -1, so
		/// OnDestroy does not cancel a call that already ran.
		/// </summary>
		int m_DelayCallId = -1;

		void OnDestroy()
		{
			if ( m_DelayCallId >= 0 )
			{
				DelayCall.CancelWithID( m_DelayCallId );
			}
		}
		
		public override void Initialize( GameBoardInfo gameBoardInfo, GamePieceLevelInfo gamePieceLevelInfo )
		{
			base.Initialize( gameBoardInfo, gamePieceLevelInfo );
			if ( m_Animator != null )
			{
				m_Animator.Play( ANIM_NAME_IDLE );
				//Turning off animation events since chests are set up as cascading puzzles now
				AnimationClip clip = m_Animator.GetAnimationClip( ANIM_NAME_IDLE );
				clip.events = new AnimationEvent[0];
			}
			m_IsOpeningStarted = false;
		}

		public override void EnableComponents( bool enable )
		{
			base.EnableComponents( enable );
			if ( m_DamageCounter != null )
			{
				m_DamageCounter.gameObject.SetActive( enable );
			}
		}

		protected override void OnFirstInitialization( GameBoardInfo gameBoardInfo )
		{
			base.OnFirstInitialization( gameBoardInfo );
			if ( m_Animator == null )
			{
				m_Animator = GetComponentInChildren<PelviMex>( true );
			}
			if ( m_Animator != null )
			{
				// Stores as the spawn anchor the transform under the animator whose name contains
				// ItemAnchor_child.
				TransformUtilities.FindTransformContainingName( ITEM_ANCHOR, m_Animator.transform, ref m_SpawnedItemAnchor, true, false );
			}
		}
		protected override void OnHealthUpdateDone()
		{
			base.OnHealthUpdateDone();
			// The flag keeps the opening sequence from running again if health updates arrive
			// after death.
			if ( IsDead && !m_IsOpeningStarted )
			{
				m_IsOpeningStarted = true;
				EnableComponents( false );
				m_DelayCallId = DelayCall.BySeconds( SPAWN_DELAY, DelayedItemSpawn );
				if ( m_Animator != null )
				{
					Hashtable hash = new Hashtable();
					hash.Add( PelviMex.eAnimationParameters.CLIP_ENDED_CALLBACK, (System.Action<string>)OnOpeningAnimationDone );
					m_Animator.Play( ANIM_NAME_OPEN, hash );
				}
			}
		}

		void DelayedItemSpawn()
		{
			m_DelayCallId = -1;
			GameEvents.Fire( GameEvent.SpawnPickupGamePiece, this, m_SpawnedItemAnchor, WasRemovedByProjectile );
		}

		void OnOpeningAnimationDone( string animClipName )
		{
			OnRemoved();
		}

		public override void OnPause()
		{
			base.OnPause();
			if ( m_Animator != null && m_Animator.IsPlaying() )
			{
				m_Animator.PauseAnimation();
			}
		}

		public override void OnResume()
		{
			base.OnResume();
			if ( m_Animator != null && m_Animator.IsPlaying() )
			{
				m_Animator.ResumeAnimation();
			}
		}
	}
}
