/*
 * Binds one shelf slot to a pony and borrows a DisplayPonyPrep from the shelf builder's pool only
 * while the slot is enabled. Initialize stores the shared material and resource caches, then calls
 * Refresh. Refresh loads pony data and progression when the id changes and builds the visual if
 * the slot is active. OnEnable rebuilds the visual and OnDisable returns it to the pool.
 * Selection, hidden and availability flags are kept in fields so LoadVisual can apply them to
 * whichever pooled visual the slot receives.
 */
using PocketPonies.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    public class PonyShelfVisualsController : MonoBehaviour
    {
        [SerializeField] private PonyShelfBuilder m_ShelfBuilder = null;

        private PocketPonyData m_Data = null;
        private PocketPonyProgression m_Progression = null;

        private bool m_IsAvailable = true;

        private DisplayPonyPrep m_Visual = null;
        private bool m_IsSelected = false;
        private bool m_IsHidden = false;
        private bool m_IsInitializing = false;

        private Dictionary<Material, Material> m_SharedMaterials = null;
        private Dictionary<string, TorriDex> m_LoadedResources = null;

        #region Getters

        public ePocketPonyId PonyId
        {
            // Reads NONE until a pony's data has been loaded.
            get { return (m_Data == null) ? ePocketPonyId.NONE : m_Data.PonyId; }
        }

        public DisplayPonyPrep Visual
        {
            get { return m_Visual; }
        }

        public int Level
        {
            // Reports level 1 when there is no progression.
            get { return (m_Progression == null) ? 1 : m_Progression.Level; }
        }

        public bool EarnsDoubleXP
        {
            get { return m_Progression != null && m_Progression.EarnsDoubleXP; }
        }

        public bool RequiresRevive
        {
            get { return m_Progression != null && m_Progression.IsFatigued; }
        }

        public bool IsAnimating
        {
            get { return m_Visual != null && m_Visual.IsAnimating; }
        }

        public bool IsAvailable
        {
            get { return m_IsAvailable; }
        }

        public bool IsUnlocked
        {
            // Without a visual the unlock state comes from the store; with one it comes from the
            // visual.
            get { return (m_Visual == null) ? Utilities.StoreUtilities.IsPonyUnlocked(PonyId) : m_Visual.IsUnlocked; }
        }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                // The flag is stored even without a visual so LoadVisual can apply it later; this
                // setter informs only the touchable, while OnSelection below also updates the
                // display's banner.
                m_IsSelected = value;

                if (m_Visual != null)
                {
                    m_Visual.TouchableComponent.OnSelection(m_IsSelected);
                }
            }
        }

        public bool IsHidden
        {
            get { return m_IsHidden; }
            set
            {
                m_IsHidden = value;

                if (m_Visual != null)
                {
                    m_Visual.TouchableComponent.IsHidden = value;
                }
            }
        }

        #endregion Getters


        private void OnEnable()
        {
            // Data is set only after a real pony is given, so an uninitialised slot loads nothing
            // on enable.
            if (m_Data != null)
            {
                LoadVisual();
            }
        }

        private void OnDisable()
        {
            if (m_Visual != null)
            {
                // A disabled slot holds no display; clearing the field makes the next enable take
                // one from the pool.
                m_ShelfBuilder.PonyPool.Release(m_Visual);
                m_Visual = null;
            }
        }

        public void Initialize(ePocketPonyId ponyId, bool isAvailable,
            Dictionary<Material, Material> sharedMaterials, Dictionary<string, TorriDex> loadedResources)
        {
            // NONE returns before the caches are stored.
            if (ponyId == ePocketPonyId.NONE)
            { return; }

            m_SharedMaterials = sharedMaterials;
            m_LoadedResources = loadedResources;

            Refresh(ponyId, isAvailable);
        }

        public void Refresh(ePocketPonyId ponyId, bool isAvailable)
        {
            // Data and progression are fetched only when the id differs; the same id reuses them,
            // but the visual still reloads below.
            if (PonyId != ponyId)
            {
                m_Data = PocketPonyDataManager.Instance.GetPonyData(ponyId);
                m_Progression = PocketPonyProgressionManager.Instance.GetPonyProgression(ponyId);
            }

            m_IsAvailable = isAvailable;

            // An inactive slot only records the state here, and OnEnable loads the visual later.
            if (gameObject.activeInHierarchy)
            {
                LoadVisual();
            }
        }

        public void Refresh(bool isAvailable)
        {
            // Returns before storing anything when there is no visual.
            if (m_Visual == null)
            { return; }

            m_IsAvailable = isAvailable;
            m_Progression = PocketPonyProgressionManager.Instance.GetPonyProgression(PonyId);
            m_Visual.Refresh(m_Progression, m_IsAvailable);
        }

        public void DisableGodRays()
        {
            if (m_Visual != null)
            {
                m_Visual.ToggleGodRays(false);
            }
        }

        public void OnSelection(bool isSelected)
        {
            m_IsSelected = isSelected;

            if (m_Visual != null)
            {
                // m_IsInitializing is passed as the immediate flag, and it is true only while
                // LoadVisual runs.
                m_Visual.OnSelection(m_IsSelected, m_IsInitializing);
            }
        }

        public void OnCloned(bool isCloned)
        {
            if (m_Visual != null)
            {
                m_Visual.OnCloned(isCloned);
            }
        }

        public void FadeIn(bool immediate = false)
        {
           if (m_Visual != null)
            {
                m_Visual.FadeIn(immediate);
            }
        }

        private void LoadVisual()
        {
            m_IsInitializing = true;

            if (m_Visual == null)
            {
                // A display taken from the pool is parented to this slot at its local origin.
                m_Visual = m_ShelfBuilder.PonyPool.Get();
                m_Visual.transform.parent = transform;
                m_Visual.transform.localPosition = Vector3.zero;
            }

            // Resources are handed over before Initialize.
            m_Visual.LoadedResources = m_LoadedResources;

            m_Visual.Initialize(m_Data.PonyId, m_SharedMaterials);
            m_Visual.ToggleAvailability(m_IsAvailable);

            // The upsell look applies only when this is the current upsell pony and a discount is
            // active.
            if (UpsellUtilities.Instance.CurrentUpsellPony == m_Data.PonyId
                && UpsellUtilities.Instance.HasDiscount)
            {
                m_Visual.SetUpsell();
            }

            // The touchable is pointed back at this slot and given the stored selection and hidden
            // state, because the display comes from a shared pool.
            m_Visual.TouchableComponent.PonyVisualController = this;
            m_Visual.TouchableComponent.OnSelection(m_IsSelected);
            m_Visual.TouchableComponent.IsHidden = m_IsHidden;

            m_IsInitializing = false;
        }
    }
}
