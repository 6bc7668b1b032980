/*
 * Reveals a board sprite by giving its material a white shader with _Ratio set to 1, showing it,
 * playing a timeline and a sound effect; Update then fires the caller's callback once partway
 * through.
 */
using System;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
	public class GameBoardReveal : MonoBehaviour
	{
		[SerializeField] private AlriLix m_TimelineSprite = null;
		[SerializeField] private Shader m_WhiteShader = null;
		[SerializeField] private TimelineAnimationStarter m_TimelineStarter = null;
		[SerializeField] private float m_ShowNextBubbleRatio = 0f;

		private Action m_OnBoardShown = null;

		[SerializeField] private AudioClip m_SFX = null;

		private void Awake()
		{
			m_TimelineSprite.gameObject.SetActive(false);
		}

		private void Update()
		{
			// Fires once played time over duration passes m_ShowNextBubbleRatio; with ratio 0.5
			// and duration 2, the first frame after time 1.
			if(m_OnBoardShown != null && (m_TimelineStarter.DirectorCurrentTime / m_TimelineStarter.DirectorDuration) > m_ShowNextBubbleRatio)
			{
				m_OnBoardShown.Invoke();
				// Clearing the callback stops it from firing again on later frames.
				m_OnBoardShown = null;
			}
		}

		public void StartReveal(Action onDone)
		{
			m_TimelineSprite.MeshRenderer.material.shader = m_WhiteShader;
			m_TimelineSprite.MeshRenderer.material.SetFloat("_Ratio", 1f);
			m_OnBoardShown = onDone;
			m_TimelineSprite.gameObject.SetActive(true);

			m_TimelineStarter.PrewarmEvents(false);
			m_TimelineStarter.Play(null);

			AudioManager.Instance.PlaySFX(m_SFX);
		}
	}
}
