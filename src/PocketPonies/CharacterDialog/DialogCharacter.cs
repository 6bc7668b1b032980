using TelraTia.CyteTec;
using TelraTia.Extensions;
using TelraTia.Shaders;
using PocketPonies.Overworld;
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
	/// <summary>
	/// A character that is the context object of a <see cref="CharacterDialogContext"/>.
	/// This could be the NPC itself (ex: Known Npc dialogs), a Pony at a specific location (ex: Guess Who dialogs), or a
	/// collection of NPCs (ex: Challenge Start dialogs).
	/// </summary>
	public class DialogCharacter : MonoBehaviour
	{
		// The position off screen that the given character rests until it's ready to be used in a screenshot
		private static readonly Vector3 CHARACTER_OFFSCREEN_POSITION = new Vector3( 0f, 5000f, 0f );
		/// <summary>
		/// Only the x and y scale are multiplied, so depth is untouched. Characters absent from
		/// this map keep their prefab scale.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<string, float> CHARACTER_RESCALE_FACTORS = new System.Collections.Generic.Dictionary<string, float>()
		{
			{ eOverworldNPCId.SWEETIE_BELLE, 0.75f },
		};

		// Format that the RT screenshot is taken in
		private const RenderTextureFormat SCREENSHOT_FORMAT = RenderTextureFormat.ARGB32;

		// The android shader used
		private const string ANDROID_SHADER = "AlriLix/UnlitPremulColorFadeableStep";

		[SerializeField] private Camera m_CharacterCamera = null; // The camera used to display the screenshot of the character
		[SerializeField] private Renderer m_CharacterRenderer = null; // The displayed screenshot of the character

		private RenderTexture m_RenderTexture = null; // The RenderTexture used in the screenshot of the character
		private Material m_AnimatorSpriteMaterial = null; // The current AnimatorSprite material
		private string m_CharacterName = null; // This actual character name unformatted

		/// <summary>
		/// Interactive character
		/// </summary>
		private PelviMex m_Character = null;
		public PelviMex Animation { get { return m_Character; } }

		/// <summary>
		/// Called when this is destroyed
		/// </summary>
		private void OnDestroy()
		{
			// Destroy the Material if we've got one
			if( m_AnimatorSpriteMaterial != null )
			{
				Destroy( m_AnimatorSpriteMaterial );
				m_AnimatorSpriteMaterial = null;
			}
		}

		/// <summary>
		/// Initialize this Dialog Character
		/// </summary>
		public void Initialize( string character, string pathFormat )
		{
			// Load the original character
			m_CharacterName = character.EnumToAssetName();
			// The path format takes the asset-formatted name as its single argument, so a format
			// such as "Folder/{0}" resolves per character.
			string path = string.Format( pathFormat, m_CharacterName );
			m_Character = Resources.Load<PelviMex>( path );
			if( m_Character != null )
			{
				// We're going to destroy it later, so let's make a local version first
				// Instantiate relative to the dialog character
				m_Character = Instantiate(m_Character);
				// The clone must not animate on its own before the screenshot is taken.
				m_Character.PlayAutomatically = false;
				m_Character.transform.parent = transform;
				// Parked far off screen so it is not seen directly while the camera captures it.
				m_Character.transform.position = CHARACTER_OFFSCREEN_POSITION;
				// Lookup uses the raw enum-style id passed in, not the formatted asset name.
				if(CHARACTER_RESCALE_FACTORS.ContainsKey(character))
				{
					Vector3 localScale = m_Character.transform.localScale;
					localScale.x *= CHARACTER_RESCALE_FACTORS[character];
					localScale.y *= CHARACTER_RESCALE_FACTORS[character];
					m_Character.transform.localScale = localScale;
				}

				// Set the renderer to the correct shader for the screenshot
				m_CharacterRenderer.material.shader = Shader.Find( ANDROID_SHADER );

				// Start the coroutine that will take the character screenshot during the next frame
				this.StartStoppableCoroutine( TakeCharacterScreenshot(), true );
			}
			else
			{
				// On a failed load nothing else is set up, so later calls that touch the character
				// assume it loaded.
				Debug.LogError( "Could not load Character at path " + path );
			}
		}

		/// <summary>
		/// Plays a Character animation.
		/// </summary>
		public void PlayAnimation( string animationName, System.Collections.Hashtable animationProperties )
		{
			// Play the animation clip
			if( m_Character.HasAnimation( animationName ) )
			{
				// Unknown animation names are ignored silently rather than logged.
				m_Character.Play( animationName, animationProperties );
			}
		}

		/// <summary>
		/// Shows the character over the given time
		/// </summary>
		public void FadeIn( float fadeTime, System.Action onFadeInDone = null )
		{
			// Fades the screenshot renderer up to full alpha; the screenshot coroutine set its
			// alpha to zero first.
			this.StartStoppableCoroutine( FadeUtilities.FadeRenderer( m_CharacterRenderer, 1f, fadeTime, onFadeInDone ), true );
		}

		/// <summary>
		/// Restores the view of the character
		/// </summary>
		public void OnFadeOutDone( string animationFormat )
		{
			// Restore the character transform
			if( m_Character != null )
			{
				// Moving the live character back to the parent origin and hiding the screenshot
				// swaps the still image for the animated character.
				m_Character.transform.localPosition = Vector3.zero;
				m_CharacterRenderer.gameObject.SetActive( false );

				// Play the closing idle animation, if there is no animation format then just play the idle
				if(!string.IsNullOrEmpty(animationFormat))
				{
					m_Character.Play( string.Format( animationFormat, m_CharacterName), CharacterDialogContext.ANIMATION_PROPERTIES );
				}
				else
				{
					// With no format given, the current animation restarts with the dialog
					// properties.
					m_Character.Play( m_Character.CurrentAnimation, CharacterDialogContext.ANIMATION_PROPERTIES );
				}
			}

			// Release the screenshot
			if( m_RenderTexture != null )
			{
				// The screenshot texture is only needed while the still image is shown.
				m_RenderTexture.Release();
				m_RenderTexture = null;
			}
		}

		/// <summary>
		/// Takes a screenshot of the character
		/// </summary>
		private System.Collections.IEnumerator TakeCharacterScreenshot()
		{
			// Waits one frame so the freshly instantiated character is positioned and scaled
			// before the capture.
			yield return null;

			// Take a screenshot of the character
			CameraUtilities.TakeScreenshot( m_CharacterCamera,
											 m_Character.transform,
											 m_CharacterRenderer,
											 ref m_RenderTexture,
											 "CharacterDialog",
											 "Screenshot",
											 1f,
											 CameraUtilities.ePowerOfTwo.CLOSEST,
											 "_MainTex",
											 null,
											 SCREENSHOT_FORMAT );

			// Reset the character renderer local position to zero and instead translate the character renderer relative to the parent
			m_CharacterRenderer.transform.position -= m_Character.transform.position - transform.position;

			// Reset the alpha of the character so it can fade in later
			Color color = m_CharacterRenderer.material.color;
			// Alpha starts at zero so a later FadeIn can reveal the snapshot.
			color.a = 0f;
			m_CharacterRenderer.material.color = color;
		}
	}
}
