/*
 * Runs a pony's special ability on the game board and drives the special buttons' pulse and the
 * rainbow overlay. Initialize must come first: it supplies the board and the completion callback
 * and registers the removed and currency event handlers. DoSpecial blocks touches, pauses the
 * board and the active pieces, and listens for push-back requests, each of which eases the board
 * and every piece over PUSHBACK_TIME. Update calls OnEnd once no push-back is moving and the
 * pony's special has stopped. OnEnd restores input, resumes the pieces and fires the completion
 * callback. Between specials, Update pulses the buttons instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TelraTia.ControllerBase;
using PocketPonies;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Challenge.SpecialAbility;

namespace PocketPonies.Challenge
{
	public class PocketPonySpecialAbilityController : MonoBehaviour
	{
		const float PUSHBACK_TIME = 2.0f;
		const string SHADER_TEX_PROPERTY = "_MainTex";
		const float RAINBOW_FADE_SPEED = 1.0f;
		const float RAINBOW_SCROLL_SPEED = 0.3f;

		static readonly Vector3 SPECIAL_PONY_OFFSET = new Vector3( 0.0f, 0.0f, -20.0f );
		/// <summary>
		/// Only ponies with these elements become m_LastDamagingSpecialPony, the pony credited for
		/// kills and XP.
		/// </summary>
		static readonly HashSet<eElementId> DAMAGING_TYPES = new HashSet<eElementId> { eElementId.HOLD, eElementId.POISON, eElementId.POWER, eElementId.PUSH };

		/// <summary>
		/// FADE_IN and FADE_OUT change the overlay alpha in UpdateRainbowOverlay, while HIDDEN and
		/// IDLE leave it alone.
		/// </summary>
		public enum eRainbowState
		{
			HIDDEN,
			FADE_IN,
			FADE_OUT,
			IDLE
		}

		/// <summary>
		/// Only y is set, once per push-back event. Each frame's interpolation delta is a fraction
		/// of this full distance.
		/// </summary>
		Vector3 m_MovementDistance = Vector3.zero;
		InterpolateValue m_MovementInterpolation = new InterpolateValue();

		System.Action m_OnSpecialCompleted = null;
		GameBoard m_GameBoard = null;
		PonyController m_SpecialPony = null;
		/// <summary>
		/// Kept after a special ends, so later destroyed-piece and XP events still go to the last
		/// damaging pony. It stays null until such a pony has run.
		/// </summary>
		PonyController m_LastDamagingSpecialPony = null;
		
		[SerializeField]
		[Header( "Pulse Controlling" )]
		List<PocketPonies.Challenge.SpecialAbility.SpecialButton> m_SpecialButtons = null;
		[SerializeField]
		float m_SpecialScaleTime = 0.0f;
		[SerializeField]
		float m_SpecialWaitTime = 0.0f;
		/// <summary>
		/// Negative during the wait between pulses, and it starts there at -m_SpecialWaitTime.
		/// </summary>
		float m_CurrentTime = 0.0f;
		float m_PulseRatio = 0.0f;

		[Header( "Generic Special FX" )]
		[SerializeField]
		AudioClip m_BeltRewindSFX = null;

		[Header( "Touch Blocker" )]
		[SerializeField]
		GameObject m_TouchBlocker = null;

		[Header( "Rainbow Overlay" )]
		[SerializeField]
		Renderer m_ScrollingRainbow = null;
		[SerializeField]
		Renderer[] m_RainbowOverlays = null;
		eRainbowState m_RainbowFadeState = eRainbowState.HIDDEN;

		[Header( "DEBUGGING" )]
		[SerializeField]
		GameObject m_Rainbow1;
		[SerializeField]
		GameObject m_Rainbow2;
		/// <summary>
		/// Selects which rainbow object is shown; false selects m_Rainbow2.
		/// </summary>
		bool m_IsLowEndRainbow = false;

		[Space]
		[SerializeField]
		Text m_ToggleText = null;
		[SerializeField]
		Text m_EnableText = null;
		Vector2 m_RainbowOffset = Vector2.zero;

		List<GamePieceBase> m_AllGamePieces = new List<GamePieceBase>();
		/// <summary>
		/// Carries the overlay alpha from frame to frame and starts at 1.
		/// </summary>
		Color m_TempColor = Color.white;

		public bool IsRunning { get { return m_SpecialPony != null; } }
		
		void Awake()
		{
			Renderer rainbow2Render = m_Rainbow2.GetComponent<Renderer>();
			// Tells the shader whether the platform's UV origin is at the top, so the second
			// rainbow is drawn the right way up.
			rainbow2Render.material.SetFloat( "_IsFlipped", SystemInfo.graphicsUVStartsAtTop ? 1.0f : 0.0f );
		}

		void Update()
		{
			if ( PauseManager.Instance.IsPaused )
			{
				return;
			}

			if ( m_SpecialPony != null )
			{
				if ( m_MovementInterpolation.IsInterpolating )
				{
					float deltaValue = m_MovementInterpolation.GetDeltaValue();
					UpdateFixedBoardMovement( m_MovementDistance * deltaValue );
				}
				// The special ends only when the push-back move has finished and the pony's
				// special has stopped, so a push-back is not cut off partway.
				if ( !m_MovementInterpolation.IsInterpolating && !m_SpecialPony.IsSpecialRunning() )
				{
					OnEnd();
				}
			}
			else
			{
				UpdateSpecialButtons();
			}
			UpdateRainbowOverlay();
		}

		void OnDestroy()
		{
			GameEvents.Unregister( GameEvent.OnGamePieceRemoved, this );
			GameEvents.Unregister( GameEvent.OnCurrencyCollected, this );
		}

		public void ToggleRainbows()
		{
			m_IsLowEndRainbow = !m_IsLowEndRainbow;
			// Keeps the current shown or hidden state and only swaps which rainbow object carries
			// it.
			bool isActive = m_Rainbow1.activeSelf || m_Rainbow2.activeSelf;
			m_Rainbow1.SetActive( isActive && m_IsLowEndRainbow );
			m_Rainbow2.SetActive( isActive && !m_IsLowEndRainbow );
			m_ToggleText.text = "Rainbow\n" + ( m_IsLowEndRainbow ? "Low End" : "High End" );
		}

		public void ShowRainbows()
		{
			ShowRainbows( !m_Rainbow1.activeSelf && !m_Rainbow2.activeSelf );
		}

		public void Initialize( GameBoard gameBoard, System.Action onSpecialCompleted )
		{
			m_GameBoard = gameBoard;
			m_OnSpecialCompleted = onSpecialCompleted;
			m_CurrentTime = -m_SpecialWaitTime;
			GameEvents.Register( GameEvent.OnGamePieceRemoved, this );
			GameEvents.Register( GameEvent.OnCurrencyCollected, this );
		}
		public void DoSpecial( PonyController ponyController )
		{
			m_SpecialPony = ponyController;
			if ( DAMAGING_TYPES.Contains( m_SpecialPony.Element ) )
			{
				m_LastDamagingSpecialPony = m_SpecialPony;
			}
			if ( ePocketPonyId.ALL_RAINBOW.Contains( m_SpecialPony.PonyId ) )
			{
				ShowRainbows( true );
				m_RainbowFadeState = eRainbowState.FADE_IN;
			}
			// Touches are cancelled and the blocker is shown so no input reaches the board during
			// the special.
			SingletonComponent<TouchManager>.Instance.CancelAllTouches();
			m_TouchBlocker.SetActive( true );
			m_GameBoard.IsPaused = true;
			PauseGamePieceBehaviours( true );
			// Push-back is handled only while a special runs, and OnEnd unregisters it.
			GameEvents.Register( GameEvent.ActionPushBackGamePieces, this );
			if ( m_SpecialPony != null )
			{
				// Moves the pony anchor 20 units along -z for the special, and OnEnd puts it back
				// at zero.
				m_SpecialPony.PonyAnchor.localPosition = SPECIAL_PONY_OFFSET;
				GameEvents.Fire( GameEvent.OnSpecialAbilityUsed, this, m_SpecialPony );
			}
			else
			{
				OnEnd();
			}
		}
		public void StopSpecial()
		{
			if ( m_SpecialPony != null )
			{
				// Only stops and clears the pony. Unlike OnEnd, this leaves the board pause, touch
				// blocker, push-back listening and completion callback untouched.
				m_SpecialPony.StopSpecial();
				m_SpecialPony = null;
			}
		}

		

		void ShowRainbows( bool isActive )
		{
			m_Rainbow1.SetActive( isActive && m_IsLowEndRainbow );
			m_Rainbow2.SetActive( isActive && !m_IsLowEndRainbow );
			m_EnableText.text = "Rainbow\n" + ( isActive ? "ON" : "OFF" );
		}

		void PauseGamePieceBehaviours( bool isPaused )
		{
			// Inactive pieces are skipped when pausing and when resuming alike.
			for ( int i = 0; i < m_GameBoard.TurnContext.ActiveGamePieces.Count; i++ )
			{
				if ( m_GameBoard.TurnContext.ActiveGamePieces[i].IsActive )
				{
					m_GameBoard.TurnContext.ActiveGamePieces[i].PauseBehaviours( isPaused );
				}
			}
		}
		void UpdateFixedBoardMovement( Vector3 deltaDistance )
		{
			// The board visuals move by the negated y delta, while the pieces move by the delta
			// itself.
			m_GameBoard.BoardVisuals.Move( -deltaDistance.y );

			//move all gamepieces that are in the actual gameboard and not the helper
			m_AllGamePieces.Clear();
			// Pushed-back pieces are moved along with the active ones, and the same list is
			// refilled every frame.
			m_AllGamePieces.AddRange( m_GameBoard.TurnContext.PushedBackGamePieces );
			m_AllGamePieces.AddRange( m_GameBoard.TurnContext.ActiveGamePieces );
			for ( int i = 0; i < m_AllGamePieces.Count; i++ )
			{
				m_GameBoard.TurnContext.MoveGamePiece( m_AllGamePieces[i], deltaDistance, false );
				// Each piece re-evaluates whether it is active after it moves.
				m_AllGamePieces[i].CheckActivationState( false );
			}
		}

		void OnEnd()
		{
			GameEvents.Unregister( GameEvent.ActionPushBackGamePieces, this );
			// Fades out only a rainbow that this special showed.
			if ( m_RainbowFadeState != eRainbowState.HIDDEN )
			{
				ShowRainbows( false );
				m_RainbowFadeState = eRainbowState.FADE_OUT;
			}
			
			if ( m_SpecialPony != null )
			{
				m_SpecialPony.PonyAnchor.localPosition = Vector3.zero;
				m_SpecialPony = null;
			}
			m_TouchBlocker.SetActive( false );
			if ( m_OnSpecialCompleted != null )
			{
				m_OnSpecialCompleted();
			}
			AudioManager.Instance.StopSFX( m_BeltRewindSFX );
			PauseGamePieceBehaviours( false );
			// The warning list is rebuilt because push-back may have moved the pieces.
			m_GameBoard.TurnContext.RefreshWarningList();
			m_GameBoard.IsPaused = false;
		}

		void UpdateSpecialButtons()
		{
			m_CurrentTime += Time.deltaTime;
			// Wraps into the wait phase and keeps the overshoot: with a scale time of 1 and a wait
			// of 0.5, a time of 1.1 becomes -0.4.
			if ( m_CurrentTime > m_SpecialScaleTime )
			{
				m_CurrentTime = -m_SpecialWaitTime + ( m_CurrentTime - m_SpecialScaleTime );
			}
			// The ratio stays 0 while waiting, then rises from 0 to 1 across the scale time.
			m_PulseRatio = m_CurrentTime < 0.0f ? 0.0f : m_CurrentTime / m_SpecialScaleTime;
			for ( int i = 0; i < m_SpecialButtons.Count; i++ )
			{
				m_SpecialButtons[i].UpdatePulseRatio( m_PulseRatio );
			}
		}

		void UpdateRainbowOverlay()
		{
			if ( m_RainbowFadeState == eRainbowState.FADE_IN || m_RainbowFadeState == eRainbowState.FADE_OUT )
			{
				// Alpha changes by RAINBOW_FADE_SPEED per second, so with a speed of 1 a full fade
				// takes about one second.
				float sign = m_RainbowFadeState == eRainbowState.FADE_IN ? 1.0f : -1.0f;
				m_TempColor.a = m_TempColor.a + ( Time.deltaTime * RAINBOW_FADE_SPEED * sign );
				if ( sign < 0 && m_TempColor.a <= 0.0f )
				{
					m_TempColor.a = 0.0f;
					m_RainbowFadeState = eRainbowState.HIDDEN;
				}
				else if ( sign > 0 && m_TempColor.a >= 1.0f )
				{
					m_TempColor.a = 1.0f;
					m_RainbowFadeState = eRainbowState.IDLE;
				}
				for ( int i = 0; i < m_RainbowOverlays.Length; i++ )
				{
					m_RainbowOverlays[i].material.color = m_TempColor;
				}
			}
			// The texture scrolls every frame whatever the fade state, at 0.3 UV units per second.
			m_RainbowOffset.y += Time.deltaTime * RAINBOW_SCROLL_SPEED;
			m_ScrollingRainbow.material.SetTextureOffset( SHADER_TEX_PROPERTY, m_RainbowOffset );
		}

		#region Events
		/// <summary>
		/// A dead piece that was not removed by a projectile is credited to the last damaging
		/// special pony, which may be null.
		/// </summary>
		void OnGamePieceRemoved( object sender, params object[] args )
		{
			IDamageable gamePiece = sender as IDamageable;
			if ( gamePiece != null && gamePiece.IsDead && !gamePiece.WasRemovedByProjectile )
			{
				GameEvents.Fire( GameEvent.OnGamePieceDestroyed, m_LastDamagingSpecialPony, sender );
			}
		}

		void OnCurrencyCollected( object sender, params object[] args )
		{
			System.Type currencyType = (System.Type)sender;
			if ( currencyType != null && currencyType == typeof( XPCurrency ) )
			{
				// Expects args[0] to be a float amount and args[1] a bool. Only a false flag
				// credits XP to the last damaging special pony, and RewardWall sends true.
				if ( args.Length > 1 )
				{
					// Example: 12.7 XP floors to 12.
					int xpEarned = Mathf.FloorToInt( (float)args[0] );
					bool isGamePieceWithXP = (bool)args[1];
					if( !isGamePieceWithXP )
					{
						GameEvents.Fire( GameEvent.OnXPCollected, m_LastDamagingSpecialPony, xpEarned );
					}
				}
			}
		}

		void ActionPushBackGamePieces(object sender, params object[] args )
		{
			if( args.Length > 0 )
			{
				// Converts rows to distance: 2 rows with a tile height of 1 and a spacing of 0.1
				// give 2.2.
				m_MovementDistance.y = (int)args[0] * ( m_GameBoard.BoardInfo.TileSize.y + m_GameBoard.BoardInfo.TileSpacing.y );
			}
			else
			{
				Debug.LogWarning( "ActionHealBoard game event expects 1 argument (float)" );
			}
			// The ratio eases from 0 to 1, and Update applies each frame's change in it to
			// m_MovementDistance.
			m_MovementInterpolation.StartDurationInterpolation( 0.0f, 1.0f, PUSHBACK_TIME, InterpolateValue.EaseType.CubeInOut );
			// OnEnd stops this sound.
			AudioManager.Instance.PlaySFX( m_BeltRewindSFX );
		}
		#endregion
	}
}
