/*
 * Blurs a camera's image: it downsamples the source into a temporary texture, runs a number of
 * iterations that each do two shader passes with a sample offset that grows per iteration, and
 * copies the result to the destination. Temporary textures are ping-ponged, and each is released
 * as soon as it has been read. When resources are unsupported, the image is copied through
 * unchanged.
 */
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	[ExecuteInEditMode]
	[AddComponentMenu("Image Effects/Blur/Blur (Optimized)")]
	[RequireComponent(typeof(Camera))]
	public class BlurOptimized : PostEffectsBase
	{
		public enum BlurType
		{
			StandardGauss = 0,
			SgxGauss = 1,
		}

		/// <summary>
		/// Each step halves the working texture's size, and widthMod scales the offsets to match.
		/// </summary>
		[Range(0.0f, 4.0f)]
		public int downsample = 1;
		[Range(0.0f, 10.0f)]
		public float blurSize = 3.0f;
		[Range(1, 4)]
		public int blurIterations = 2;

		public BlurType blurType = BlurType.StandardGauss;
		public Shader blurShader = null;
		private Material blurMaterial = null;
        /// <summary>
        /// When set, Start forces the camera to an aspect of about 16:9.
        /// </summary>
        public bool useMainCameraAspect = false;

        private Camera m_Camera;
		private RenderTexture rt;
		private RenderTexture rt2;
		private Vector4 blurMaterialVector = Vector4.zero;

		public override bool CheckResources()
		{
			CheckSupport(false);

			// The current material is handed in and the returned one kept; isSupported then
			// decides whether the effect runs.
			blurMaterial = CheckShaderAndCreateMaterial(blurShader, blurMaterial);

			if (!isSupported)
				ReportAutoDisable();
			return isSupported;
		}

        void Awake()
        {
            m_Camera = GetComponent<Camera>();
        }

        protected override void Start()
        {
            if (useMainCameraAspect)
                m_Camera.aspect = 1.777777f;
        }

		public void OnDisable()
		{
			// Destroys the material on disable; CheckResources is called again on each render
			// before the material is used.
			if (blurMaterial)
				DestroyImmediate(blurMaterial);
		}

        // Called by camera to apply image effect
        public void OnRenderImage (RenderTexture source, RenderTexture destination)
		{
			if (CheckResources() == false)
			{
				Graphics.Blit (source, destination);
				return;
			}

			// Example: downsample 1 gives widthMod 0.5, so blurSize 3 sets offsets of 1.5 and
			// -1.5, and a 1920×1080 source becomes 960×540.
			float widthMod = 1.0f / (1.0f * (1<<downsample));

			blurMaterialVector.x = blurSize * widthMod;
			blurMaterialVector.y = -blurSize * widthMod;

            blurMaterial.SetVector("_Parameter", blurMaterialVector);

			source.filterMode = FilterMode.Bilinear;

			int rtW = source.width >> downsample;
			int rtH = source.height >> downsample;

			// downsample
			rt = RenderTexture.GetTemporary (rtW, rtH, 0, source.format);

			rt.filterMode = FilterMode.Bilinear;
			Graphics.Blit (source, rt, blurMaterial, 0);

			// Passes start at 0 and 1 for StandardGauss or 2 and 3 for SgxGauss, and then shift by
			// the aspect test below.
			var passOffs = blurType == BlurType.StandardGauss ? 0 : 2;

            int blurPass = passOffs;
            int randomPass = passOffs + 1;

            // Compares camera aspect to texture aspect: a difference above 4 moves only the blur
            // pass up by one, and a difference of 1 or less moves both; for StandardGauss with
            // equal aspects that gives passes 1 and 2.
            if (m_Camera.aspect - (float)rtW / (float)rtH > 4f)
            {
                blurPass++;
            }
            else if (m_Camera.aspect - (float)rtW / (float)rtH <= 1f)
            {
                blurPass++;
                randomPass++;
            }

            for(int i = 0; i < blurIterations; i++)
			{
				float iterationOffs = (i*1.0f);
                // Offsets grow by the iteration index, so with a base of 1.5 the second iteration
                // uses 2.5 and -2.5.
                blurMaterialVector.x = blurSize * widthMod + iterationOffs;
                blurMaterialVector.y = -blurSize * widthMod - iterationOffs;

                blurMaterial.SetVector("_Parameter", blurMaterialVector);

                // vertical blur, and then second pass horizontal
                rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
                rt2.filterMode = FilterMode.Bilinear;

                Graphics.Blit(rt, rt2, blurMaterial, blurPass);
                RenderTexture.ReleaseTemporary(rt);
                rt = rt2;

                // second pass
                rt2 = RenderTexture.GetTemporary (rtW, rtH, 0, source.format);
				rt2.filterMode = FilterMode.Bilinear;

                Graphics.Blit(rt, rt2, blurMaterial, randomPass);
				RenderTexture.ReleaseTemporary (rt);
				rt = rt2;
			}
			
			// With zero iterations the downsampled texture is copied out directly.
			Graphics.Blit (rt, destination);
			
			RenderTexture.ReleaseTemporary(rt);
			rt = null;
			rt2 = null;
		}
	}
}
