using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge.VFX
{
    /// <summary>
    /// The effects shown on a pony (selection, damage, faint, freeze, ...): each is an object below the
    /// controller, switched on when played (at once or after a delay) and off when stopped. Damage shows its
    /// amount on the health counter, in the colour of what hit.
    /// </summary>
    public class PonyVFXController : MonoBehaviour
    {
        public enum ePonyVFX
        {
            SELECTION,
            DAMAGE,
            DAMAGE_PROJECTILE,
            FAINT,
            REVIVE,
            FREEZE,
            CURSE,
            APPLY_POTION,
            SWAP
        }

        [SerializeField]
        private List<PonyVFX> m_Effects = new List<PonyVFX>();
        [SerializeField]
        private PonyHealthCounter m_HealthCounter = null;
        [SerializeField]
        private Renderer m_Screenshot = null;

        private Material m_PonyMaterial;
        private eElementId m_Element = eElementId.NONE;
        private HashSet<ePonyVFX> m_Playing = new HashSet<ePonyVFX>();

        public void Initialize(eElementId element, Material ponyMaterial)
        {
            m_Element = element;
            m_PonyMaterial = ponyMaterial;
        }

        public void PlayVFX(ePonyVFX vfx)
        {
            SetVFX(vfx, true);
        }

        public void PlayVFX(ePonyVFX vfx, float delay)
        {
            StartCoroutine(PlayAfter(vfx, delay));
        }

        /// <summary>
        /// A change of health (negative for damage) by something of that element.
        /// </summary>
        public void PlayVFX(ePonyVFX vfx, eElementId elementId, int amount)
        {
            SetVFX(vfx, true);
            if (m_HealthCounter != null)
            {
                m_HealthCounter.Show(elementId, amount, amount < 0);
            }
        }

        /// <summary>
        /// Shows the effect with the picture kept in the texture (the pony swapped out).
        /// </summary>
        public void PlayVFX(ePonyVFX vfx, RenderTexture texture)
        {
            if (m_Screenshot != null)
            {
                m_Screenshot.material.mainTexture = texture;
            }
            SetVFX(vfx, true);
        }

        public void StopVFX(ePonyVFX vfx)
        {
            SetVFX(vfx, false);
        }

        /// <summary>
        /// Takes the pony's picture for the swap (its material's texture as it is now).
        /// </summary>
        public void UpdateScreenshot()
        {
            if (m_Screenshot != null && m_PonyMaterial != null)
            {
                m_Screenshot.material.mainTexture = m_PonyMaterial.mainTexture;
            }
        }

        public void Clean()
        {
            StopAllCoroutines();
            foreach (ePonyVFX vfx in new List<ePonyVFX>(m_Playing))
            {
                SetVFX(vfx, false);
            }
        }

        private IEnumerator PlayAfter(ePonyVFX vfx, float delay)
        {
            yield return new WaitForSeconds(delay);
            SetVFX(vfx, true);
        }

        private void SetVFX(ePonyVFX vfx, bool isPlaying)
        {
            if (isPlaying)
            {
                m_Playing.Add(vfx);
            }
            else
            {
                m_Playing.Remove(vfx);
            }

            PonyVFX effect = m_Effects.Find(entry => entry.Type == vfx);
            if (effect != null && effect.Effect != null)
            {
                effect.Effect.SetActive(isPlaying);
                if (isPlaying)
                {
                    eElementId.SetMultiRampColor(m_Element, new List<AlriLix>(effect.Effect.GetComponentsInChildren<AlriLix>(true)));
                }
            }
        }

        /// <summary>
        /// One effect: its kind and its object.
        /// </summary>
        [System.Serializable]
        public class PonyVFX
        {
            public ePonyVFX Type;
            public GameObject Effect;
        }
    }
}
