/*
 * Builds the pony and boost shelves for challenge preparation and works out which ponies can fill
 * each team slot. Initialize stores the slot requirements, has each ShelfBuilder lay out its
 * scroll items, fills the pony visuals in sorted order, and only then hands each controller to its
 * selection component. Availability comes from GetAvailablePonies, which filters the leading
 * unlocked ponies by each slot's element and level rules and moves usable ponies to the front of
 * the order. Refresh reorders the existing scroll items to match a new order instead of rebuilding
 * them. Shared pony and boost materials live in two caches that this component destroys when it is
 * destroyed.
 */
using TelraTia.Patterns.Pooling.Generic;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    public class ChallengePrepPonies : MonoBehaviour
    {
        [Header("Ponies")]
        [SerializeField] private ShelfBuilder m_PonyShelfBuilder;
        [SerializeField] protected ScrollItemController m_PonyItemController;
        [SerializeField] private ChallengePrepSelectedPonies m_ChallengePrepSelectedPonies;

        // Available ponies for the shelf slots of the team
        private List<PonyShelfVisualsController>[] m_AvailableDisplayPonies;

        [Header("Boosts")]
        [SerializeField] private ShelfBuilder m_BoostShelfBuilder;
        [SerializeField] protected ScrollItemController m_BoostItemController;
        [SerializeField] private ChallengePrepSelectedBoosts m_ChallengePrepSelectedBoosts;

        /// <summary>
        /// Shelf order of pony ids. SetPonies refills it from
        /// PocketPonyProgressionManager.SortedPonies, and GetAvailablePonies then reorders it in
        /// place.
        /// </summary>
        private List<ePocketPonyId> m_OrderedPonies = new List<ePocketPonyId>();

        private HashSet<ePocketPonyId> m_AllAvailablePonies = new HashSet<ePocketPonyId>();
        /// <summary>
        /// One set per slot requirement, in requirement order. Index a here matches
        /// m_SlotRequirements[a] and m_AvailableDisplayPonies[a], and m_AllAvailablePonies is the
        /// union of all these sets.
        /// </summary>
        private List<HashSet<ePocketPonyId>> m_AvailablePoniesPerSlot = new List<HashSet<ePocketPonyId>>();
        private List<PocketPonies.Overworld.Requirement.PonyRequirementData> m_SlotRequirements;

        /// <summary>
        /// Material caches handed to every pony and boost visual so they can share materials.
        /// OnDestroy destroys the cached values but not the keys.
        /// </summary>
        private Dictionary<Material, Material> m_SharedPonyMaterials = new Dictionary<Material, Material>();
        private Dictionary<string, TorriDex> m_LoadedResources = new Dictionary<string, TorriDex>();
        private Dictionary<Material, Material> m_SharedBoostMaterials = new Dictionary<Material, Material>();


        #region Properties

        public List<HashSet<ePocketPonyId>> AvailablePoniesPerSlot
        {
            get { return m_AvailablePoniesPerSlot; }
        }

		/// <summary>
		/// One list of shelf visuals per team slot, holding the visuals whose pony meets that
		/// slot's requirements. It is null until SetPonies first runs.
		/// </summary>
		public List<PonyShelfVisualsController>[] AvailableDisplayPonies
		{
			get { return m_AvailableDisplayPonies; }
		}

		public int SelectedPonyCount
        {
            get { return m_ChallengePrepSelectedPonies.SelectedPonyCount; }
        }

        public ScrollItemController PonyScrollItemController
        {
            get { return m_PonyItemController; }
        }

        /// <summary>
        /// Indexed by storage slot, not by display slot; ChallengePrepSelectedPonies maps between
        /// the two.
        /// </summary>
        public List<string> SelectedPonies
        {
            get { return m_ChallengePrepSelectedPonies.SelectedPonies; }
        }

        public List<string> SelectedBoosts
        {
            get { return m_ChallengePrepSelectedBoosts.SelectedBoosts; }
        }

        /// <summary>
        /// Builds a new list on each call, keeping only boost components whose HasBoostsLeft is
        /// true.
        /// </summary>
        public List<BoostCPTouchableComponent> AvailableBoosts
        {
            get { return m_ChallengePrepSelectedBoosts.BoostsTouchableComponents.FindAll(x => x.HasBoostsLeft); }
        }

        public List<ePocketPonyId> OrderedPonies
        {
            get { return m_OrderedPonies; }
        }

        #endregion

        /// <summary>
        /// Releases the cached material copies this component owns and empties all three caches.
        /// </summary>
        private void OnDestroy()
        {
            // The keys are copied first because assigning null to an entry changes the dictionary,
            // which would break an enumeration of Keys still in progress.
            List<Material> sources = new List<Material>(m_SharedPonyMaterials.Keys);
            for (int m = 0; m < sources.Count; ++m)
            {
                Destroy(m_SharedPonyMaterials[sources[m]]);
                m_SharedPonyMaterials[sources[m]] = null;
            }
            m_SharedPonyMaterials.Clear();

            sources = new List<Material>(m_SharedBoostMaterials.Keys);
            for (int m = 0; m < sources.Count; ++m)
            {
                Destroy(m_SharedBoostMaterials[sources[m]]);
                m_SharedBoostMaterials[sources[m]] = null;
            }
            m_SharedBoostMaterials.Clear();

            m_LoadedResources.Clear();
        }

        /// <summary>
        /// Call before any other member. The selection components are initialized after their
        /// shelves are built because they collect the shelf visuals from the controller's children.
        /// </summary>
        public void Initialize(List<PocketPonies.Overworld.Requirement.PonyRequirementData> slotRequirements)
        {
            m_SlotRequirements = slotRequirements;

            // The shelf is built with the controller at the origin, and its saved local position
            // is put back once the items exist.
            Vector3 originalShelfPosition = m_PonyItemController.transform.localPosition;
            m_PonyItemController.transform.localPosition = Vector3.zero;

            // Move builder up to avoid negative coordinate issues in scroll.
            m_PonyShelfBuilder.Initialize(m_PonyItemController);
            SetPonies(m_PonyShelfBuilder.ScrollData);

            m_PonyItemController.transform.localPosition = originalShelfPosition;

            m_ChallengePrepSelectedPonies.Initialize(m_PonyItemController);

            originalShelfPosition = m_BoostItemController.transform.localPosition;
            m_BoostItemController.transform.localPosition = Vector3.zero;

            m_BoostShelfBuilder.Initialize(m_BoostItemController);
            SetBoosts(m_BoostShelfBuilder.ScrollData);

            m_BoostItemController.transform.localPosition = originalShelfPosition;

            m_ChallengePrepSelectedBoosts.Initialize(m_BoostItemController);
        }

        /// <summary>
        /// Reuses the existing scroll items. It reorders them to the current sort, then resets the
        /// pony scroll controller so positions follow the new list order. Boosts only have their
        /// materials reinitialized.
        /// </summary>
        public void Refresh()
        {
            SetPonies(m_PonyItemController.ScrollData, true);
            m_PonyItemController.ResetScrollController();

            SetBoosts(m_BoostItemController.ScrollData);
        }

        /// <summary>
        /// Recomputes availability and updates every pony visual, inactive ones included. A visual
        /// that was unavailable but is now available is appended to each slot list that allows its
        /// pony, unless that list already holds it.
        /// </summary>
        public void RefreshPonies()
        {
            SetAvailablePonies();

            PonyShelfVisualsController[] ponies = m_PonyItemController.ItemContainersParent.GetComponentsInChildren<PonyShelfVisualsController>(true);

            bool isAvailable;
			for (int p = 0; p < ponies.Length; ++p)
			{
				isAvailable = m_AllAvailablePonies.Contains(ponies[p].PonyId);
				if(!ponies[p].IsAvailable && isAvailable)
				{
					for (int a = 0; a < m_AvailablePoniesPerSlot.Count; ++a)
					{
						if (m_AvailablePoniesPerSlot[a].Contains(ponies[p].PonyId) && !m_AvailableDisplayPonies[a].Contains(ponies[p]))
						{
							m_AvailableDisplayPonies[a].Add(ponies[p]);
						}
					}
				}

				ponies[p].Refresh(isAvailable);
			}

        }

        public void OnPurchaseRefresh()
        {
            m_ChallengePrepSelectedBoosts.OnPurchaseRefresh();
        }

        public void DisablePonyTouches(bool isDisabled)
        {
            m_ChallengePrepSelectedPonies.DisableScrollItemPoniesTouches(isDisabled);
        }

        public void DisableBoostTouches(bool isDisabled)
        {
            m_ChallengePrepSelectedBoosts.DisableShelfItemBoostTouches(isDisabled);
        }

        /// <summary>
        /// Without the includeInactive flag, GetComponentsInChildren returns only active ponies, so
        /// hidden items are never counted.
        /// </summary>
        public List<DisplayPonyPrep> GetUnlockedVisiblePonies()
        {
            List<DisplayPonyPrep> visiblePonies = new List<DisplayPonyPrep>();
            DisplayPonyPrep[] allPonies = m_PonyItemController.ItemContainersParent.GetComponentsInChildren<DisplayPonyPrep>();
            foreach (DisplayPonyPrep pony in allPonies)
            {
                if (pony.IsUnlocked && pony.IsPonyVisualVisible)
                {
                    visiblePonies.Add(pony);
                }
            }
            return visiblePonies;
        }

        /// <summary>
        /// Returns storage indices of slots that have a pony but no boost. SelectedBoosts must be
        /// at least as long as SelectedPonies, and each read of SelectedPonies builds a fresh copy.
        /// </summary>
        public List<int> GetPonySlotsWithoutBoosts()
        {
            List<int> validPonies = new List<int>();
            int ponies = m_ChallengePrepSelectedPonies.SelectedPonies.Count;
            for (int p = 0; p != ponies; ++p )
            {
                if (m_ChallengePrepSelectedPonies.SelectedPonies[p] != ePocketPonyId.NONE &&
                    m_ChallengePrepSelectedBoosts.SelectedBoosts[p] == eBoostType.NONE)
                {
                    validPonies.Add(p);
                }
            }
            return validPonies;
        }

        DisplayPonyPrep[] visiblePonies;
		/// <summary>
		/// Scratch loop fields. The counter i is shared by loops in several methods, so a loop over
		/// i must not call another method that also loops over i.
		/// </summary>
		int i;

		/// <summary>
		/// Stops at the first active pony that reports IsAnimating.
		/// </summary>
		public bool HasAnimatingPony()
        {
            visiblePonies = m_PonyItemController.ItemContainersParent.GetComponentsInChildren<DisplayPonyPrep>();
            for (i = 0; i < visiblePonies.Length ; ++i)
            {
                if (visiblePonies[i].IsAnimating) { return true; }
            }
            return false;
        }

        private void SetAvailablePonies()
        {
            m_AllAvailablePonies.Clear();
            m_AvailablePoniesPerSlot.Clear();
            GetAvailablePonies(m_OrderedPonies, m_AllAvailablePonies, m_AvailablePoniesPerSlot);
        }

        /// <summary>
        /// Each call rebuilds the sort order, the availability sets and the per-slot visual lists,
        /// then either assigns ponies to fresh items or reorders existing ones.
        /// </summary>
        private void SetPonies(ScrollData scrollData, bool isRefresh = false)
        {
			m_OrderedPonies = Singleton<PocketPonyProgressionManager>.Instance.SortedPonies;

            SetAvailablePonies();

			// There must be no more slot requirements than MAX_EQUIPPABLE_PONIES, because slot
			// index a from m_AvailablePoniesPerSlot indexes this array.
			m_AvailableDisplayPonies = new List<PonyShelfVisualsController>[ChallengePrepSelectedPonies.MAX_EQUIPPABLE_PONIES];

			for (i = 0; i < m_AvailableDisplayPonies.Length; ++i)
			{
				m_AvailableDisplayPonies[i] = new List<PonyShelfVisualsController>();
			}

			if (isRefresh)
            {
                OnPonyScrollerRefresh(scrollData);
            }
            else
            {
                OnPonyScrollerInitialization(scrollData);
            }
        }

        /// <summary>
        /// Gives the n-th pony item in the component list the n-th ordered pony and skips non-pony
        /// items such as shelves. For example, with ordered ponies [A, B] and components [shelf,
        /// p0, shelf, p1, shelf, p2], p0 gets A, p1 gets B, and p2 is set to NONE.
        /// </summary>
        private void OnPonyScrollerInitialization(ScrollData scrollData)
        {
            CPScrollDataItemPony item = null;
            int ponyIndex = 0;

            bool isAvailable = false;
            for (int c = 0; c < scrollData.ComponentList.Count; ++c)
            {
                item = scrollData.ComponentList[c] as CPScrollDataItemPony;
                if (item != null)
                {
                    if (ponyIndex < m_OrderedPonies.Count)
                    {
                        isAvailable = m_AllAvailablePonies.Contains(m_OrderedPonies[ponyIndex]);
                        item.PonyVisuals.Initialize(m_OrderedPonies[ponyIndex], isAvailable, m_SharedPonyMaterials, m_LoadedResources);
                        if(isAvailable)
                        {
							for (int a = 0; a < m_AvailablePoniesPerSlot.Count; ++a)
							{
								if (m_AvailablePoniesPerSlot[a].Contains(m_OrderedPonies[ponyIndex]))
								{
									m_AvailableDisplayPonies[a].Add(item.PonyVisuals);
								}
							}
						}
                    }
                    else
                    {
                        // Pony items beyond the end of the order get NONE and are initialized as
                        // available.
                        item.PonyVisuals.Initialize(ePocketPonyId.NONE, true, m_SharedPonyMaterials, m_LoadedResources);
                    }

                    ++ponyIndex;
                }
            }
        }

        /// <summary>
        /// Rebuilds the component list in the order shelf, then pony plus shelf for each ordered
        /// pony, by moving existing items out of scrollData into newComponentList.
        /// </summary>
        private void OnPonyScrollerRefresh(ScrollData scrollData)
        {
            List<ScrollDataItem> newComponentList = new List<ScrollDataItem>();
            // Shelf Refresh
            ReorderComponentList(scrollData, newComponentList, m_PonyShelfBuilder.ShelfId);

            // Pony Refresh
            CPScrollDataItemPony scrollDataItem = null;
            bool isAvailable = false;
            for (i = 0; i < m_OrderedPonies.Count; ++i)
            {
                // Pony items are matched by the stripped form of the pony id, which is compared
                // against each item's ItemId.
                scrollDataItem = ReorderComponentList(scrollData, newComponentList, ePocketPonyId.StrippedPonyId(m_OrderedPonies[i])) as CPScrollDataItemPony;
                if (scrollDataItem != null)
                {
                    isAvailable = m_AllAvailablePonies.Contains(m_OrderedPonies[i]);
                    scrollDataItem.PonyVisuals.Refresh(m_OrderedPonies[i], isAvailable);
                    if (isAvailable)
                    {
                        for (int a = 0; a < m_AvailablePoniesPerSlot.Count; ++a)
                        {
                            if (m_AvailablePoniesPerSlot[a].Contains(m_OrderedPonies[i]))
                            {
                                m_AvailableDisplayPonies[a].Add(scrollDataItem.PonyVisuals);
                            }
                        }
                    }

                    // Shelf Refresh. Add each time a pony is out of the list for preventing it from being in between ponies.
                    ReorderComponentList(scrollData, newComponentList, m_PonyShelfBuilder.ShelfId);
                }
                else
                {
                    Debug.LogError("A ScrollDataItem was not found for pony " + m_OrderedPonies[i]);
                }
            }

            // Any item not claimed by the new order is logged and dropped, so the final list holds
            // only the reordered items.
            if (scrollData.ComponentList.Count > 0)
            {
                Debug.LogError("Scroll Datas remaining in list after refresh!");
                scrollData.ComponentList.Clear();
            }

            scrollData.ComponentList.AddRange(newComponentList);
        }

        /// <summary>
        /// Moves the first item whose ItemId equals itemId from scrollData into newComponentList
        /// and returns it. If nothing matches, both lists are left unchanged and null is returned.
        /// </summary>
        private ScrollDataItem ReorderComponentList(ScrollData scrollData, List<ScrollDataItem> newComponentList, string itemId)
        {
            ScrollDataItem item = null;
            int scrollDataID = scrollData.ComponentList.FindIndex(x => x.ItemId == itemId);
            if (scrollDataID >= 0)
            {
                item = scrollData.ComponentList[scrollDataID];
                newComponentList.Add(scrollData.ComponentList[scrollDataID]);
                scrollData.ComponentList.RemoveAt(scrollDataID);
            }
            return item;
        }

        /// <summary>
        /// Per-slot availability. For example, with order [A, B, C, D] where D is locked, the
        /// prefix is [A, B, C]. If slot 0 allows A and C and slot 1 allows C, the union is {A, C},
        /// and the order becomes [A, C, B, D].
        /// </summary>
        private void GetAvailablePonies(List<ePocketPonyId> orderedPonies, HashSet<ePocketPonyId> allAvailablePonies, List<HashSet<ePocketPonyId>> availableSlotPonies)
        {
			List<ePocketPonyId> lockedPonies = new List<ePocketPonyId>();

			// Only the leading run of unlocked ponies is considered; the loop stops at the first
			// locked pony, so ponies after it are never available.
			for (i = 0; i < orderedPonies.Count; ++i) {
                if (!PocketPonies.Utilities.StoreUtilities.IsPonyUnlocked(orderedPonies[i]))
                {
					break;
                }

                lockedPonies.Add(orderedPonies[i]);
            }

			List<ePocketPonyId> availablePonies = new List<ePocketPonyId>();

			for (int s = 0; s < m_SlotRequirements.Count; ++s)
            {
                // Each slot filters its own copy of the unlocked prefix, so one slot's filters do
                // not affect another slot.
                availablePonies = new List<ePocketPonyId>(lockedPonies);

                CheckForElementRequirement(m_SlotRequirements[s].GetRequirementsOfType<PocketPonies.Overworld.Requirement.PonyElementRequirement>(), availablePonies);
                CheckForLevelRequirement(m_SlotRequirements[s].GetRequirementsOfType<PocketPonies.Overworld.Requirement.PonyLevelRequirement>(), availablePonies);

                availableSlotPonies.Add(new HashSet<ePocketPonyId>(availablePonies));
                allAvailablePonies.UnionWith(availableSlotPonies[s]);
            }

            // Available ponies keep their relative order and are moved ahead of everything else in
            // orderedPonies.
            lockedPonies.RemoveAll(x => !allAvailablePonies.Contains(x));
            orderedPonies.RemoveAll(x => allAvailablePonies.Contains(x));
            orderedPonies.InsertRange(0, lockedPonies);
        }

        /// <summary>
        /// If there are no element requirements, the list is left unchanged. Otherwise a pony is
        /// kept when its element matches any required element.
        /// </summary>
        private void CheckForElementRequirement(List<PocketPonies.Overworld.Requirement.PonyElementRequirement> requirements, List<ePocketPonyId> availablePonies)
        {
            if (requirements.Count > 0)
            {
                HashSet<eElementId> elements = new HashSet<eElementId>();

                for (i = 0; i < requirements.Count; ++i)
                {
                    elements.Add(requirements[i].ElementId);
                }

                PocketPonyData ponyData = null;
                for (i = 0; i < availablePonies.Count;)
                {
                    ponyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(availablePonies[i]);
                    // A pony of RAINBOW rarity passes whatever its element is.
                    if (!elements.Contains(ponyData.Element) && ponyData.Rarity != ePocketPonyRarity.RAINBOW)
                    {
                        availablePonies.RemoveAt(i);
                    }
                    else
                    {
						i++;
					}
                }
            }
        }

        /// <summary>
        /// Uses the lowest MinLevel among the requirements. For example, with requirements of 5 and
        /// 3 the threshold is 3, so a level-4 pony is kept and a level-2 pony is removed.
        /// </summary>
        private void CheckForLevelRequirement(List<PocketPonies.Overworld.Requirement.PonyLevelRequirement> requirements, List<ePocketPonyId> availablePonies)
        {
            if (requirements.Count > 0)
            {
                int minLevel = requirements[0].MinLevel;

                for (i = 1; i < requirements.Count; ++i)
                {
                    minLevel = Mathf.Min(minLevel, requirements[i].MinLevel);
                }

                for (i = 0; i < availablePonies.Count;)
                {
                    PocketPonyProgression ponyProgression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(availablePonies[i]);
                    if (ponyProgression.Level < minLevel)
                    {
                        availablePonies.RemoveAt(i);
                    }
                    else
                    {
						i++;
					}
                }
            }
        }

        /// <summary>
        /// Passes the shared boost material cache to every item on the boost shelf that has a
        /// CPSaddlebagBoost.
        /// </summary>
        private void SetBoosts(ScrollData scrollData)
        {
            CPSaddlebagBoost item = null;

            for (i = 0; i < scrollData.ComponentList.Count; ++i)
            {
                item = scrollData.ComponentList[i].GetComponent<CPSaddlebagBoost>();
                if (item != null)
                {
                    item.Initialize(m_SharedBoostMaterials);
                }
            }
        }
    }
}
