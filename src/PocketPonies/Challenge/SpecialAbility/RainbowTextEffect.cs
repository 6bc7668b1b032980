/*
 * Builds a rainbow look for outlined text. CreateEffect renders the text once into a 512×256
 * render texture through the screenshot camera, shows that texture on this object's renderer
 * through a cloned material, and then hides the original text. It then puts a rainbow material on
 * the shadows selected in m_AffectedShadows. The texture scale and offset for those shadows are
 * worked out from the first eligible shadow's bounds. OnValidate keeps the flag array matched to
 * the shadow list, and OnDestroy frees the material clones and the render texture made by
 * CreateEffect.
 */
using TelraTia.Utility;
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.Challenge.SpecialAbility
{
	public class RainbowTextEffect : MonoBehaviour
	{
		private const string SCREENSHOT_LAYER = "Screenshot";

		private const string SHADER_PROPERTY_TEX = "_SrcTex2";

		[Header("Rainbow Text")]
		[SerializeField]
		private MultiShadowTextOutline m_ShadowedTextOutline;

		[SerializeField]
		private Camera m_ScreenshotCamera;

		private Renderer m_EffectRenderer;

		private Material m_RainbowText;

		private RenderTexture m_RainbowRenderTexture;

		[Header("Rainbow Shadows")]
		[SerializeField]
		private bool[] m_AffectedShadows;

		[SerializeField]
		private Material m_RainbowTemplate;

		private Material m_RainbowShadow;

		private void OnValidate()
		{
			if (m_ShadowedTextOutline != null)
			{
				global::PocketPonies.Utilities.ValidationUtilities.ValidateArray(ref m_AffectedShadows, m_ShadowedTextOutline.ShadowComponents.Count, false);
			}
		}

		private void OnDestroy()
		{
			if (m_RainbowText != null)
			{
				Object.Destroy(m_RainbowText);
				m_RainbowText = null;
			}
			if (m_RainbowShadow != null)
			{
				Object.Destroy(m_RainbowShadow);
				m_RainbowShadow = null;
			}
			if (m_RainbowRenderTexture != null)
			{
				m_RainbowRenderTexture.Release();
				m_RainbowRenderTexture = null;
			}
		}

		public void CreateEffect()
		{
			m_EffectRenderer = GetComponent<Renderer>();
			if (m_ShadowedTextOutline.TextRenderer != null && m_EffectRenderer != null)
			{
				// The material is cloned so the shared asset is not changed. The clone is
				// destroyed in OnDestroy.
				m_RainbowText = Object.Instantiate(m_EffectRenderer.sharedMaterial);
				m_EffectRenderer.sharedMaterial = m_RainbowText;
				m_EffectRenderer.enabled = true;
				Vector3 position = m_EffectRenderer.transform.position;
				position.x = 0f;
				m_EffectRenderer.transform.position = position;
				int layer = LayerMask.NameToLayer("Screenshot");
				m_ShadowedTextOutline.TextRenderer.gameObject.layer = layer;
				CameraUtilities.AssignRenderTexture(ref m_RainbowRenderTexture, "RainbowTextOutline", 512, 256);
				m_EffectRenderer.material.mainTexture = m_RainbowRenderTexture;
				m_ScreenshotCamera.targetTexture = m_RainbowRenderTexture;
				m_ScreenshotCamera.orthographicSize = 256f;
				m_ScreenshotCamera.aspect = 1.5f;
				// A single manual render takes a one-time snapshot. Clearing targetTexture
				// afterwards stops the camera from writing into the texture again.
				m_ScreenshotCamera.Render();
				m_ScreenshotCamera.targetTexture = null;
				m_ShadowedTextOutline.TextRenderer.enabled = false;
			}
			Vector2 textureScale = Vector2.zero;
			Vector2 textureOffset = Vector2.zero;
			// Only the first eligible shadow sets the texture scale and offset on m_RainbowShadow.
			// Later shadows just get the material.
			bool isShadowMaterialSet = false;
			for (int i = 0; i < m_ShadowedTextOutline.ShadowComponents.Count; i++)
			{
				// Skips shadows flagged false and shadows with no ShadowObject.
				if (!m_AffectedShadows[i] || !(m_ShadowedTextOutline.ShadowComponents[i].ShadowObject != null))
				{
					continue;
				}
				Renderer shadowRenderer = m_ShadowedTextOutline.ShadowComponents[i].ShadowObject.GetComponent<Renderer>();
				ActionShotRainbowEffect.SetMaterial(shadowRenderer, m_RainbowTemplate, ref m_RainbowShadow);
				if (!isShadowMaterialSet)
				{
					textureScale.y = (0f - shadowRenderer.bounds.size.x) / 768f;
					textureOffset.y = shadowRenderer.bounds.center.x / 384f;
					if (textureOffset.y < 0f)
					{
						textureOffset.y *= 0.1f;
					}
					m_RainbowShadow.SetTextureScale("_SrcTex2", textureScale);
					m_RainbowShadow.SetTextureOffset("_SrcTex2", textureOffset);
					isShadowMaterialSet = true;
				}
			}
		}
	}
}
