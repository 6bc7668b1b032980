namespace PocketPonies.Utilities
{
	#region Imports
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	#endregion

	/// <summary>
	/// Exposes fade utilities for fading game objects that contain renderers along with other types of renderers.
	/// </summary>
	public static class FadeUtilities
	{
		private const string SHADER_PROPERTY_UNDERLAY_COLOR = "_UnderlayColor";

		#region <<<<<<<<<<<<<<<<<<<<< COLOR_SWAPPING >>>>>>>>>>>>>>>>>>>>>

		/// <summary>
		/// Swap a renderer's colors
		/// </summary>
		/// <param name="renderer">Renderer to swap color for</param>
		/// <param name="targetColor">The target color to fade the renderer to</param>
		/// <param name="timeForSwap">Time, in seconds, for the color swap</param>
		/// <param name="onColorSwapComplete">The action to trigger when the fade is complete</param>
		public static IEnumerator ColorSwap(Renderer renderer, Color targetColor, float timeForSwap, Action onColorSwapComplete = null)
		{
			// Reading renderer.material gives this renderer its own material instance, so the fade
			// never touches other objects that share the original material.
			if (renderer != null && renderer.material.HasProperty("_Color"))
			{
				// A zero or negative time skips the loop and jumps straight to the target colour,
				// which also avoids dividing by zero below.
				if (timeForSwap > 0.0f)
				{
					Color rendererColor = renderer.material.color;

					// The ratio t grows by the frame time over the duration, so with a 0.5 s swap
					// at 60 fps each frame adds about 0.033 and the loop runs about 30 frames.
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / timeForSwap)
					{
						AdjustColor(renderer.material, rendererColor, targetColor, t);
						yield return null;
					}
				}

				// The loop stops before t reaches 1, so this assignment is what lands the exact
				// target colour.
				renderer.material.color = targetColor;

				// The callback fires only when the renderer is non-null and has a colour property;
				// otherwise the coroutine ends silently.
				if (onColorSwapComplete != null)
				{
					onColorSwapComplete();
				}
			}
		}

		/// <summary>
		/// Swap all renderers color
		/// </summary>
		/// <param name="renderers">List of renderers to adjust</param>
		/// <param name="targetColor">The target color to fade the renderers to</param>
		/// <param name="timeForSwap">Time, in seconds, for the color swap</param>
		/// <param name="onColorSwapComplete">The action to trigger when the fade is complete</param>
		public static IEnumerator ColorSwap(List<Renderer> renderers, Color targetColor, float timeForSwap, Action onColorSwapComplete = null)
		{
			// Throws if the list itself is null; an empty list skips the fade but still runs the
			// callback.
			if (renderers.Count > 0)
			{
				// Each entry holds the start colour at index 0 and the target at index 1, keyed by
				// material so a material seen twice is lerped only once.
				Dictionary<Material, Color[]> coloredMaterials = new Dictionary<Material, Color[]>();

				for (int i = 0; i < renderers.Count; i++)
				{
					if (renderers[i] != null && renderers[i].material.HasProperty("_Color") && !coloredMaterials.ContainsKey(renderers[i].material))
					{
						coloredMaterials.Add(renderers[i].material, new Color[2] { renderers[i].material.color, targetColor });
					}
				}

				// A fixed snapshot of the keys lets the loops index materials without enumerating
				// the dictionary every frame.
				IList<Material> materialKeys = new List<Material>(coloredMaterials.Keys).AsReadOnly();

				if (timeForSwap > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / timeForSwap)
					{
						AdjustColor(materialKeys, coloredMaterials, t);
						yield return null;
					}
				}

				for (int i = 0; i < materialKeys.Count; i++)
				{
					materialKeys[i].color = coloredMaterials[materialKeys[i]][1];
				}
			}

			// Unlike the single-renderer overload, this callback runs even when nothing was faded.
			if (onColorSwapComplete != null)
			{
				onColorSwapComplete();
			}
		}

		#endregion

		#region <<<<<<<<<<<<<<<<<<<<< FADEIN/OUT >>>>>>>>>>>>>>>>>>>>>

		/// <summary>
		/// Fade a renderer's alpha
		/// </summary>
		/// <param name="renderer">Renderer to fade</param>
		/// <param name="targetAlpha">The target alpha to fade the renderer to</param>
		/// <param name="timeForFade">Time, in seconds, for the fade</param>
		/// <param name="onFadeComplete">The action to trigger when the fade is complete</param>
		/// <param name="delay">Delay to wait before starting</param>
		public static IEnumerator FadeRenderer(Renderer renderer, float targetAlpha, float timeForFade, Action onFadeComplete = null, float delay = 0.0f)
		{
			// The delay is counted only after this check, so a null renderer ends at once without
			// waiting or calling back.
			if (renderer != null && renderer.material.HasProperty("_Color"))
			{
				for (float t = 0f; t < delay; t += Time.deltaTime)
				{
					yield return null;
				}

				// The start colour is read after the delay, so changes made while waiting are kept
				// as the fade's start.
				Color rendererColor = renderer.material.color;
				Color targetColor = rendererColor;
				targetColor.a = targetAlpha;

				if (timeForFade > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / timeForFade)
					{
						AdjustColor(renderer.material, rendererColor, targetColor, t);
						yield return null;
					}
				}

				renderer.material.color = targetColor;

				if (onFadeComplete != null)
				{
					onFadeComplete();
				}
			}
		}

		/// <summary>
		/// Fade renderer's alpha
		/// </summary>
		/// <param name="renderers">List of renderers to adjust</param>
		/// <param name="targetAlpha">The target alpha to fade the renderers to</param>
		/// <param name="timeForFade">Time, in seconds, for the fade</param>
		/// <param name="onFadeComplete">The action to trigger when the fade is complete</param>
		/// <param name="delay">Delay to wait before starting</param>
		public static IEnumerator FadeRenderer(List<Renderer> renderers, float targetAlpha, float timeForFade, Action onFadeComplete = null, float delay = 0.0f)
		{
			// Throws if the list is null; an empty list still runs the callback.
			if (renderers.Count > 0)
			{
				for (float t = 0f; t < delay; t += Time.deltaTime)
				{
					yield return null;
				}

				Dictionary<Material, Color[]> coloredMaterials = new Dictionary<Material, Color[]>();
				Color targetColor = Color.white;

				for (int i = 0; i < renderers.Count; i++)
				{
					if (renderers[i] != null)
					{
						// Only the alpha is changed; each material keeps its own RGB as both start
						// and target.
						if (!coloredMaterials.ContainsKey(renderers[i].material) && renderers[i].material.HasProperty("_Color"))
						{
							targetColor = renderers[i].material.color;
							targetColor.a = targetAlpha;
							coloredMaterials.Add(renderers[i].material, new Color[2] { renderers[i].material.color, targetColor });
						}

						// Particle trails use a separate material, so it is faded too, otherwise
						// trails would stay visible after the particles fade.
						if (renderers[i] is ParticleSystemRenderer)
						{
							ParticleSystemRenderer temp = renderers[i] as ParticleSystemRenderer;

							if (temp.trailMaterial != null && !coloredMaterials.ContainsKey(temp.trailMaterial) && temp.trailMaterial.HasProperty("_Color"))
							{
								targetColor = temp.trailMaterial.color;
								targetColor.a = targetAlpha;
								coloredMaterials.Add(temp.trailMaterial, new Color[2] { temp.trailMaterial.color, targetColor });
							}
						}
					}
				}

				IList<Material> materialKeys = new List<Material>(coloredMaterials.Keys).AsReadOnly();

				if (timeForFade > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / timeForFade)
					{
						AdjustColor(materialKeys, coloredMaterials, t);
						yield return null;
					}
				}

				for (int i = 0; i < materialKeys.Count; i++)
				{
					materialKeys[i].color = coloredMaterials[materialKeys[i]][1];
				}
			}

			if (onFadeComplete != null)
			{
				onFadeComplete();
			}
		}

		/// <summary>
		/// Fade in a renderer's alpha
		/// </summary>
		/// <param name="renderers">List of renderers to fade in</param>
		/// <param name="timeForFade">Time, in seconds, for the fade</param>
		/// <param name="onFadeComplete">The action to trigger when the fade is complete</param>
		public static IEnumerator FadeInRenderer(List<Renderer> renderers, float timeForFade, Action onFadeComplete = null)
		{
			// Unlike FadeRenderer, null entries are not skipped here, so a destroyed renderer in
			// the list throws.
			if (renderers.Count > 0)
			{
				Dictionary<Material, Color[]> coloredMaterials = new Dictionary<Material, Color[]>();
				Color startColor = Color.white;

				for (int i = 0; i < renderers.Count; i++)
				{
					if (!coloredMaterials.ContainsKey(renderers[i].material) && renderers[i].material.HasProperty("_Color"))
					{
						// The current colour is the end state and the start is the same colour
						// with alpha 0, so the fade ends at the material's present alpha.
						startColor = renderers[i].material.color;
						startColor.a = 0;
						// The material is not set to alpha 0 before the first frame, so whatever
						// it showed before stays visible until the first lerp step.
						coloredMaterials.Add(renderers[i].material, new Color[2] { startColor, renderers[i].material.color });
					}

					if (renderers[i] is ParticleSystemRenderer)
					{
						ParticleSystemRenderer temp = renderers[i] as ParticleSystemRenderer;

						if (temp.trailMaterial != null && !coloredMaterials.ContainsKey(temp.trailMaterial) && temp.trailMaterial.HasProperty("_Color"))
						{
							startColor = temp.trailMaterial.color;
							startColor.a = 0;
							coloredMaterials.Add(temp.trailMaterial, new Color[2] { startColor, temp.trailMaterial.color });
						}
					}
				}

				IList<Material> materialKeys = new List<Material>(coloredMaterials.Keys).AsReadOnly();

				if (timeForFade > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / timeForFade)
					{
						AdjustColor(materialKeys, coloredMaterials, t);
						yield return null;
					}
				}

				for (int i = 0; i < materialKeys.Count; i++)
				{
					materialKeys[i].color = coloredMaterials[materialKeys[i]][1];
				}
			}

			if (onFadeComplete != null)
			{
				onFadeComplete();
			}
		}

		/// <summary>
		/// Set the renderers' alpha values
		/// </summary>
		/// <param name="renderers">List of renderers to adjust</param>
		/// <param name="targetAlpha">Alpha value to set</param>
		/// <param name="useSharedMaterial">Whether or not to fade using a shared material. 
		/// Using shared materials allows for much higher performance but all objects 
		/// that share the fade utilities' shared material will get faded</param>
		public static void SetRendererAlpha(List<Renderer> renderers, float targetAlpha, bool useSharedMaterial = false)
		{
			for (int i = 0; i < renderers.Count; i++)
			{
				SetRendererAlpha(renderers[i], targetAlpha, useSharedMaterial);
			}
		}

		/// <summary>
		/// Sets the renderer's alpha value
		/// </summary>
		/// <param name="renderer">Renderer to adjust</param>
		/// <param name="targetAlpha">Alpha value to set</param>
		/// <param name="useSharedMaterial">Whether or not to fade using a shared material. 
		/// Using shared materials allows for much higher performance but all objects 
		/// that share the fade utilities' shared material will get faded</param>
		public static void SetRendererAlpha(Renderer renderer, float targetAlpha, bool useSharedMaterial = false)
		{
			if (renderer != null)
			{
				Color rendererColor = Color.white;

				// The shared material changes every renderer that uses it and persists on the
				// asset, while renderer.material clones a per-renderer copy.
				if (useSharedMaterial && renderer.sharedMaterial.HasProperty("_Color"))
				{
					rendererColor = renderer.sharedMaterial.color;
					rendererColor.a = targetAlpha;
					renderer.sharedMaterial.color = rendererColor;
				}
				else if (!useSharedMaterial && renderer.material.HasProperty("_Color"))
				{
					rendererColor = renderer.material.color;
					rendererColor.a = targetAlpha;
					renderer.material.color = rendererColor;
				}
			}
		}

		#endregion

		#region <<<<<<<<<<<<<<<<<<<<< BUDGE_SPRITES_FADE >>>>>>>>>>>>>>>>>>>>>

		/// <summary>
		/// Fade the alrilix
		/// </summary>
		/// <param name="alriLix">AlriLix to fade</param>
		/// <param name="time">Time, in seconds, for the fade</param>
		/// <param name="targetAlpha">The target alpha to fade the renderer to</param>
		/// <param name="onFadeComplete">The action to trigger when the fade is complete</param>
		/// <param name="delay">Delay to wait before starting</param>
		public static IEnumerator FadeAlriLix(AlriLix alriLix, float time, float targetAlpha, Action onFadeComplete = null, float delay = 0.0f)
		{
			if (alriLix != null)
			{
				for (float t = 0.0f; t < delay; t += Time.deltaTime)
				{
					yield return null;
				}

				// alriLix.color is read after the delay, so the start colour is whatever it is when
				// the fade begins.
				Color startColor = alriLix.color,
					endColor = startColor;

				endColor.a = targetAlpha;

				if (time > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / time)
					{
						alriLix.color = Color.Lerp(startColor, endColor, t);
						yield return null;
					}
				}

				alriLix.color = endColor;
			}

			if (onFadeComplete != null)
			{
				onFadeComplete();
			}
		}

		/// <summary>
		/// Fade the alrilix
		/// </summary>
		/// <param name="alriLixs">Budge Sprites to fade</param>
		/// <param name="time">Time, in seconds, for the fade</param>
		/// <param name="targetAlpha">The target alpha to fade the renderer to</param>
		/// <param name="onFadeComplete">The action to trigger when the fade is complete</param>
		/// <param name="delay">Delay to wait before starting</param>
		public static IEnumerator FadeAlriLixs(List<AlriLix> alriLixs, float time, float targetAlpha, Action onFadeComplete = null, float delay = 0.0f)
		{
			if (alriLixs != null && alriLixs.Count > 0)
			{
				Dictionary<AlriLix, Color> colorDictionary = new Dictionary<AlriLix, Color>();

				// Add all the starting colors for the sprites into a dictionary
				for (int i = 0; i < alriLixs.Count; i++)
				{
					// Dictionary.Add throws if the same AlriLix appears twice in the list.
					colorDictionary.Add(alriLixs[i], alriLixs[i].color);
				}

				for (float t = 0.0f; t < delay; t += Time.deltaTime)
				{
					yield return null;
				}

				Color tempColor = Color.white;

				if (time > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / time)
					{
						for (int i = 0; i < alriLixs.Count; i++)
						{
							// The target alpha is applied to the live colour each frame, but the
							// lerp start comes from the saved colour.
							tempColor = alriLixs[i].color;
							tempColor.a = targetAlpha;

							alriLixs[i].color = Color.Lerp(colorDictionary[alriLixs[i]], tempColor, t);
						}

						yield return null;
					}
				}

				for (int i = 0; i < alriLixs.Count; i++)
				{
					// The final colour restores the saved RGB with the target alpha, dropping any
					// RGB changes made during the fade.
					tempColor = colorDictionary[alriLixs[i]];
					tempColor.a = targetAlpha;
					alriLixs[i].color = tempColor;
				}
			}

			if (onFadeComplete != null)
			{
				onFadeComplete();
			}
		}

		#endregion

		#region <<<<<<<<<<<<<<<<<<<<< TMP FADING >>>>>>>>>>>>>>>>>>>>>

		public static IEnumerator FadeTextMeshPro(TextMeshPro tmp, float time, float alpha, Action onDone = null)
		{
			if (tmp != null)
			{
				Color baseColor = tmp.color;
				// The underlay is read from fontMaterial but written to material below; the whole
				// text and its underlay share one target alpha.
				Color underlayColor = tmp.fontMaterial.GetColor(SHADER_PROPERTY_UNDERLAY_COLOR);
				Color tempColor = Color.white;

				if (time > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / time)
					{
						tempColor = baseColor;
						// Only alpha is lerped; the text's RGB stays at its value from the start
						// of the fade.
						tempColor.a = Mathf.Lerp(baseColor.a, alpha, t);
						tmp.color = tempColor;

						tempColor = underlayColor;
						tempColor.a = Mathf.Lerp(underlayColor.a, alpha, t);
						tmp.material.SetColor(SHADER_PROPERTY_UNDERLAY_COLOR, tempColor);

						yield return null;
					}
				}

				tempColor = baseColor;
				tempColor.a = alpha;
				tmp.color = tempColor;

				tempColor = underlayColor;
				tempColor.a = alpha;
				tmp.material.SetColor(SHADER_PROPERTY_UNDERLAY_COLOR, tempColor);

				if (onDone != null)
				{
					onDone();
				}
			}
		}

		/// <summary>
		/// Fade the text and underlay alpha of all the given TextMeshPro objects
		/// </summary>
		/// <param name="tmps">TextMeshPro objects to fade</param>
		/// <param name="time">Time, in seconds, for the fade</param>
		/// <param name="alpha">Alpha value to fade to</param>
		/// <param name="onDone">The action to trigger when the fade is complete</param>
		public static IEnumerator FadeTextMeshPro(List<TextMeshPro> tmps, float time, float alpha, Action onDone = null)
		{
			// Null entries in the list are not skipped and would throw.
			if (tmps != null && tmps.Count > 0)
			{
				// Start colours are stored by index, so the list must not be changed while the
				// fade runs.
				List<Color> baseColors = new List<Color>(),
					underlayColors = new List<Color>();
				int i;

				for (i = 0; i < tmps.Count; i++)
				{
					baseColors.Add(tmps[i].color);
					underlayColors.Add(tmps[i].fontMaterial.GetColor(SHADER_PROPERTY_UNDERLAY_COLOR));
				}

				Color tempColor = Color.white;

				if (time > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / time)
					{
						for (i = 0; i < tmps.Count; i++)
						{
							tempColor = baseColors[i];
							tempColor.a = Mathf.Lerp(baseColors[i].a, alpha, t);
							tmps[i].color = tempColor;

							tempColor = underlayColors[i];
							tempColor.a = Mathf.Lerp(underlayColors[i].a, alpha, t);
							tmps[i].material.SetColor(SHADER_PROPERTY_UNDERLAY_COLOR, tempColor);
						}
						yield return null;
					}
				}

				for (i = 0; i < tmps.Count; i++)
				{
					tempColor = baseColors[i];
					tempColor.a = alpha;
					tmps[i].color = tempColor;

					tempColor = underlayColors[i];
					tempColor.a = alpha;
					tmps[i].material.SetColor(SHADER_PROPERTY_UNDERLAY_COLOR, tempColor);
				}

				if (onDone != null)
				{
					onDone();
				}
			}
		}

		#endregion

		#region <<<<<<<<<<<<<<<<<<<<< TEXT_MESH_FADE >>>>>>>>>>>>>>>>>>>>>

		/// <summary>
		/// Fade the text meshes in the list
		/// </summary>
		/// <param name="texts">Text meshes to fade</param>
		/// <param name="delay">Delay before fade starts</param>
		/// <param name="alpha">Alpha value to fade to</param>
		/// <param name="time">Time to fade</param>
		/// <param name="onFadeComplete">The action to trigger when the fade is complete</param>
		public static IEnumerator FadeTextMesh(List<TextMesh> texts, float delay, float alpha, float time, Action onFadeComplete = null)
		{
			if (texts != null && texts.Count > 0)
			{
				// The delay loop is scaled so it lasts about delay seconds, the same as counting
				// elapsed time.
				if (delay > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / delay)
					{
						yield return null;
					}
				}

				// Start alphas are taken after the delay, so changes made while waiting become the
				// start.
				List<float> startAlphas = new List<float>();

				for (int i = 0; i < texts.Count; i++)
				{
					startAlphas.Add(texts[i].color.a);
				}

				Color textColor = Color.white;

				if (time > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / time)
					{
						for (int i = 0; i < texts.Count; i++)
						{
							textColor = texts[i].color;
							// LerpUnclamped can go past the target alpha on the last frame if t
							// overshoots 1 before the loop tests it; the final assignment below
							// corrects it.
							textColor.a = Mathf.LerpUnclamped(startAlphas[i], alpha, t);
							texts[i].color = textColor;
						}

						yield return null;
					}
				}

				for (int i = 0; i < texts.Count; i++)
				{
					textColor = texts[i].color;
					textColor.a = alpha;
					texts[i].color = textColor;
				}

				if (onFadeComplete != null)
				{
					onFadeComplete();
				}
			}
		}

		/// <summary>
		/// Fade the text mesh
		/// </summary>
		/// <param name="textMesh">Text mesh to fade</param>
		/// <param name="delay">Delay before fade starts</param>
		/// <param name="alpha">Alpha value to fade to</param>
		/// <param name="time">Time to fade</param>
		public static IEnumerator FadeTextMesh(TextMesh textMesh, float delay, float alpha, float time)
		{
			if (textMesh != null)
			{
				if (delay > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / delay)
					{
						yield return null;
					}
				}

				// This overload has no completion callback.
				Color textColor = textMesh.color;
				float startAlpha = textColor.a;

				if (time > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / time)
					{
						textColor.a = Mathf.Lerp(startAlpha, alpha, t);
						textMesh.color = textColor;
						yield return null;
					}
				}

				textColor.a = alpha;
				textMesh.color = textColor;
			}
		}

		/// <summary>
		/// Fade the text outline
		/// </summary>
		/// <param name="text">Text to fade</param>
		/// <param name="delay">Delay before fade starts</param>
		/// <param name="alpha">Alpha value to fade to</param>
		/// <param name="time">Time to fade</param>
		/// <param name="onFadeComplete">The action to trigger when the fade is complete</param>
		public static IEnumerator FadeOutlineText(TextOutline text, float delay, float alpha, float time, Action onFadeComplete = null)
		{
			if (text != null)
			{
				if (delay > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / delay)
					{
						yield return null;
					}
				}

				// outlineColor is read but never applied.
				Color outlineColor = text.OutlineColor;
				TextMesh textMesh = text.Text;
				List<Renderer> renderers = new List<Renderer>();
				// The outline renderers fade with the text mesh, each toward the same target
				// alpha.
				renderers.AddRange(text.GetComponentsInChildren<Renderer>());

				Color textColor = textMesh.color;
				float startAlpha = textColor.a;

				Dictionary<Material, Color[]> coloredMaterials = new Dictionary<Material, Color[]>();
				Color targetColor = Color.white;

				for (int i = 0; i < renderers.Count; i++)
				{
					if (renderers[i] != null && !coloredMaterials.ContainsKey(renderers[i].material) && renderers[i].material.HasProperty("_Color"))
					{
						targetColor = renderers[i].material.color;
						targetColor.a = alpha;
						coloredMaterials.Add(renderers[i].material, new Color[2] { renderers[i].material.color, targetColor });
					}
				}

				IList<Material> materialKeys = new List<Material>(coloredMaterials.Keys).AsReadOnly();

				if (time > 0.0f)
				{
					for (float t = 0.0f; t < 1f; t += Time.deltaTime / time)
					{
						textColor.a = Mathf.Lerp(startAlpha, alpha, t);
						textMesh.color = textColor;
						AdjustColor(materialKeys, coloredMaterials, t);
						// Called every frame so the outline copies pick up the text's new colour.
						text.RefreshText();
						yield return null;
					}
				}

				textColor.a = alpha;
				textMesh.color = textColor;

				for (int i = 0; i < materialKeys.Count; i++)
				{
					materialKeys[i].color = coloredMaterials[materialKeys[i]][1];
				}

				if (onFadeComplete != null)
				{
					onFadeComplete();
				}
			}
		}

		#endregion

		#region <<<<<<<<<<<<<<<<<<<<< ADJUST_COLOR >>>>>>>>>>>>>>>>>>>>>

		/// <summary>
		/// Adjust the color of a given material
		/// </summary>
		/// <param name="material">Material to adjust the color of</param>
		/// <param name="originalColor">The original color of the material</param>
		/// <param name="targetColor">The target color</param>
		/// <param name="ratio">The ratio from the original color to the target color</param>
		private static void AdjustColor(Material material, Color originalColor, Color targetColor, float ratio)
		{
			if (material != null)
			{
				// The same result as Color.Lerp, each channel clamped to the 0 to 1 ratio.
				Color updatedColor = new Color
					(
					Mathf.Lerp(originalColor.r, targetColor.r, ratio),
					Mathf.Lerp(originalColor.g, targetColor.g, ratio),
					Mathf.Lerp(originalColor.b, targetColor.b, ratio),
					Mathf.Lerp(originalColor.a, targetColor.a, ratio)
					);

				material.color = updatedColor;
			}
		}

		/// <summary>
		/// Adjust the color of a given material
		/// </summary>
		/// <param name="material">Material to adjust the color of</param>
		/// <param name="colors">The colors array that contains the originalColor[0] and targetColor[1]</param>
		/// <param name="ratio">The ratio from the original color to the target color</param>
		private static void AdjustColor(Material material, Color[] colors, float ratio)
		{
			if (material != null)
			{
				AdjustColor(material, colors[0], colors[1], ratio);
			}
		}

		/// <summary>
		/// Adjust the color of all the given materials
		/// </summary>
		/// <param name="materialKeys">Materials to adjust the color of</param>
		/// <param name="coloredMaterials">The dictionary that contains the originalColor[0] and targetColor[1] for each material</param>
		/// <param name="ratio">The ratio from the original color to the target color</param>
		private static void AdjustColor(IList<Material> materialKeys, Dictionary<Material, Color[]> coloredMaterials, float ratio)
		{
			for (int i = 0; i < materialKeys.Count; i++)
			{
				// Each key must exist in the dictionary; the keys list comes from it, so this
				// holds.
				AdjustColor(materialKeys[i], coloredMaterials[materialKeys[i]], ratio);
			}
		}

		#endregion
	}
}
