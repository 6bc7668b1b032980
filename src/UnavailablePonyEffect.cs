/*
 * Shows an overlay for an unavailable pony by taking a one-off screenshot, through an overlay
 * camera, of the renderers under the VFX anchors into a render texture. Enabling activates the
 * object, turns the pony's renderers on for the capture and then restores them, and hides the
 * anchors until Reset shows them again. Disabling only deactivates the object. The render texture
 * is released on destroy.
 */
using System.Collections.Generic;
using PocketPonies.Utilities;
using UnityEngine;

public class UnavailablePonyEffect : MonoBehaviour {

	public bool IsEnabled {
		get { return m_IsEnabled; }
	}

	[SerializeField]
	private Camera m_OverlayCamera;
	[SerializeField]
	private Renderer m_OverlayRenderer;
	[SerializeField]
	private List<GameObject> m_VFXTargetAnchors = new List<GameObject>();

	private List<Renderer> m_AllRenderers = new List<Renderer>();
	private List<Renderer> m_PonyRenderers = new List<Renderer>();
	private List<bool> m_WasRendererActive = new List<bool>();

	private bool m_IsInitialized;
	private RenderTexture m_Screenshot;
	private bool m_IsEnabled;

	private void OnDestroy() {
		CleanScreenshot();
	}

	public void Reset() {
		for (int i = 0; i < m_VFXTargetAnchors.Count; i++) {
			m_VFXTargetAnchors[i].SetActive(true);
		}
	}

	public void SetEnabled(bool isEnabled, List<Renderer> renderers) {
		if (!isEnabled) {
			gameObject.SetActive(false);
		} else {
			gameObject.SetActive(true);

			//we need to render the pony for the thought bubbles. But, it needs to be invisible in real time so it doesn't look double exposed.
			Initialize(renderers);

			// hide active VFX until thought bubble finishes
			for (int i = 0; i < m_VFXTargetAnchors.Count; i++) {
				m_VFXTargetAnchors[i].SetActive(false);
			}
		}
		m_IsEnabled = isEnabled;
	}

	private void Initialize(List<Renderer> renderers) {
		if (!m_IsInitialized) {
			// Renderer lists are gathered only on the first enable; later calls ignore the
			// renderers passed in and reuse the first list.
			m_PonyRenderers = renderers;
			m_AllRenderers.Clear();
			for (int i = 0; i < m_VFXTargetAnchors.Count; i++) {
				m_AllRenderers.AddRange(m_VFXTargetAnchors[i].GetComponentsInChildren<Renderer>());
			}

			m_AllRenderers.RemoveAll(x => x is ParticleSystemRenderer);

			m_IsInitialized = true;
		}

		// With no anchors there is nothing to capture, so the pony renderers and the screenshot
		// are left untouched.
		if (m_VFXTargetAnchors.Count > 0) {
			m_WasRendererActive.Clear();
			for (int i = 0; i < m_PonyRenderers.Count; i++) {
				m_WasRendererActive.Add(m_PonyRenderers[i].enabled);
				m_PonyRenderers[i].enabled = true;
			}

			CameraUtilities.TakeScreenshot(m_OverlayCamera, m_AllRenderers, m_OverlayRenderer, ref m_Screenshot, "UnavailablePony", "Screenshot");

			//make sure we aren't rendering it again
			m_OverlayCamera.targetTexture = null;
			// set pony visibility
			for (int i = 0; i < m_PonyRenderers.Count; i++) {
				m_WasRendererActive.Add(m_PonyRenderers[i].enabled);
				m_PonyRenderers[i].enabled = m_WasRendererActive[i];
			}
		}
	}

	private void CleanScreenshot() {
		if (m_Screenshot != null) {
			// Release frees the render texture's hardware resources, and clearing the reference
			// keeps a second call from releasing it again.
			m_Screenshot.Release();
			m_Screenshot = null;
		}
	}
}
