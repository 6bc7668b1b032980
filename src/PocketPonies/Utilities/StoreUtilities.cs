/*
 * Tracks which ponies the player has unlocked and reacts to store purchases. Unlock state is
 * cached per pony in a dictionary and mirrored to one save key per pony, and a separate saved list
 * records ponies unboxed during the mystery-box FTUX. IsPonyUnlocked reads that list while
 * MysteryBoxProbabilityManager reports FTUX and reads the cache otherwise.
 * InitializeStoreCallbacks hooks purchase and restore events, which unlock the ponies of purchased
 * non-consumable packs; each UnlockPony call also refreshes themed dioramas and grants a diorama's
 * completion reward once.
 */
using TelraTia.PackDefinitionModule;
using TelraTia.StorageServices;
using TelraTia.UnityIAP;
using TelraTia.UnityIAP.Products;
using System;
using System.Collections.Generic;
using PocketPonies.MysteryBoxes;
using PocketPonies.MysteryBoxes.Probabilities;
using UnityEngine;

namespace PocketPonies.Utilities {

    public static class StoreUtilities {

        #region Fields

        private const string IS_PONY_UNBOXED = "{0}_IsUnboxed";
        private const string FTUX_PONIES = "FTUX";
        private const string IS_DIORAMA_REWARDED = "{0}_IsDioramaRewarded";

        // Values
        private static Dictionary<ePocketPonyId, bool> m_PonyUnlockedState = new Dictionary<ePocketPonyId, bool>(); // ePocketPonyId, Is Unlocked
        /// <summary>
        /// Saved as one string under the FTUX-formatted unboxed key. Only non-purchase unlocks made
        /// while FTUX holds are added to it.
        /// </summary>
        private static List<string> m_UnlockedFTUXPonies = new List<string>();

        #endregion

        #region Properties

        /// <summary>
        /// "Paid" once any store product is purchased, "Trial" otherwise.
        /// </summary>
        public static string TelemetryUserType { get { return IsPaidUser() ? "Paid" : "Trial"; } }

        #endregion

        #region Public Methods

        public static bool IsPaidUser() { return StoreUtility.IsAnyProductPurchased(); }

        public static bool IsPonyUnlocked(ePocketPonyId ponyId) {
            // During FTUX only ponies in the FTUX list count, so a pony unlocked by purchase or
            // loaded from save reads as locked until FTUX ends.
            return Singleton<MysteryBoxProbabilityManager>.Instance.IsCollectionInFTUX ? m_UnlockedFTUXPonies.Contains(ponyId) : IsPonyUnboxed(ponyId);
        }

        public static void InitializeStoreCallbacks() {
            SingletonComponent<Store>.Instance.PurchaseSucceeded += OnPurchaseSucceeded;
            SingletonComponent<Store>.Instance.PurchaseRestoreSucceeded += OnPurchaseRestoreSucceeded;
        }

        public static void InitializePonyLockState() {
            m_PonyUnlockedState.Clear();

            // A new game ignores saved flags. Only classic ponies can start unlocked, and only if
            // their pack is purchased; all other ponies start locked.
            if (AppLauncher.IsNewGame) {
                for (int i = 0; i < ePocketPonyId.ALL.Count; ++i) {
                    ePocketPonyId ponyId = ePocketPonyId.ALL[i];
                    SaveManager.Instance.AddCloudKey(string.Format(IS_PONY_UNBOXED, ponyId), true);
                    bool isUnboxed = false;
                    if (ePocketPonyId.ALL_CLASSIC.Contains(ponyId)) {
                        isUnboxed |= IsPonyPurchased(ponyId);
                    }
                    m_PonyUnlockedState.Add(ponyId, isUnboxed);
                }
            }
            else {
                // If player already exists, load from save data
                for (int i = 0; i < ePocketPonyId.ALL.Count; ++i) {
                    ePocketPonyId ponyId = ePocketPonyId.ALL[i];
                    // First check to see if we've unlocked the pony
                    SaveManager.Instance.AddCloudKey(string.Format(IS_PONY_UNBOXED, ponyId), true);
                    // The saved flag is read first, and classic ponies are also unlocked by a
                    // purchased pack. The result is cached but not written back.
                    bool isUnboxed = SaveManager.Instance.Load(string.Format(IS_PONY_UNBOXED, ponyId), false);

                    // Next, check if we've purchased the pony.
                    if (ePocketPonyId.ALL_CLASSIC.Contains(ponyId)) {
                        isUnboxed |= IsPonyPurchased(ponyId);
                    }

                    m_PonyUnlockedState.Add(ponyId, isUnboxed);
                }
            }

            // list of ponies to clear FTUX unlocked state (default everything to false)
            SaveManager.Instance.AddCloudKey(string.Format(IS_PONY_UNBOXED, FTUX_PONIES), false);
            string unlockedList = SaveManager.Instance.Load(string.Format(IS_PONY_UNBOXED, FTUX_PONIES), string.Empty);
            // Replaces the in-memory FTUX list with the saved one.
            m_UnlockedFTUXPonies = SaveUtilities.StringToList(unlockedList);
        }

        // This is called after the initial pony lock state load in AppLauncher to 
        // adjust the unboxed states after the Saddlebag has been loaded.
        public static void ReloadLockStates() {
            for (int i = 0; i < ePocketPonyId.ALL.Count; ++i) {
                // Unlike InitializePonyLockState, any pony with a purchased pack is unlocked here,
                // not only classic ones. Each result is written back to its own save key.
                bool isUnboxed = SaveManager.Instance.Load(string.Format(IS_PONY_UNBOXED, ePocketPonyId.ALL[i]), false) || IsPonyPurchased(ePocketPonyId.ALL[i]);
                SetPonyUnboxed(ePocketPonyId.ALL[i], isUnboxed);
            }

            // Refreshes the HUD pony count after all the states have changed.
            SingletonComponent<TopHUDController>.Instance.UpdatePonyCount();
        }

        public static void Reset() {
            m_UnlockedFTUXPonies.Clear();
            // The emptied list is saved before the lock state is rebuilt. Per-pony saved flags are
            // not cleared, so an existing game reloads them.
            SaveManager.Instance.Save(string.Format(IS_PONY_UNBOXED, FTUX_PONIES), SaveUtilities.ListToString<string>(m_UnlockedFTUXPonies));
            InitializePonyLockState();
        }

        public static List<ePocketPonyId> GetUnlockedPonies() {
            List<ePocketPonyId> unlockedPonies = new List<ePocketPonyId>();
            // Only ALL_AVAILABLE ponies are checked, each through IsPonyUnlocked, so the FTUX rule
            // applies.
            foreach (ePocketPonyId ponyId in ePocketPonyId.ALL_AVAILABLE) {
                if (IsPonyUnlocked(ponyId)) {
                    unlockedPonies.Add(ponyId);
                }
            }
            return unlockedPonies;
        }

        /// <summary>
        /// Returns only ponies that are not unlocked and not flagged for exclusion from upsell.
        /// </summary>
        public static List<ePocketPonyId> GetLockedUpsellPonies() {
            List<ePocketPonyId> lockedPonies = new List<ePocketPonyId>();
            foreach (ePocketPonyId ponyId in ePocketPonyId.ALL_AVAILABLE) {
                if (!ePocketPonyId.UpsellExclusionList.Contains(ponyId) && !IsPonyUnlocked(ponyId)) {
                    lockedPonies.Add(ponyId);
                }
            }
            return lockedPonies;
        }

        public static void UnlockNextRewardPony(eMysteryBoxType boxType) {
            // Order matters. Queuing a ranking reward first makes GetNextReward take the ranking
            // pick when the current rank has an attempt entry; OnRewardGiven afterwards consumes
            // it and advances the attempt count.
            Singleton<MysteryBoxProbabilityManager>.Instance.SetNextRewardAsRanking();

            PocketPonyData unlockedPony = Singleton<MysteryBoxProbabilityManager>.Instance.GetNextReward(boxType);
            UnlockPony(unlockedPony.PonyId);
            Singleton<MysteryBoxProbabilityManager>.Instance.OnRewardGiven(boxType);
        }

        public static void UnlockPony(ePocketPonyId ponyId, bool isPurchased = false) {
            // Purchased unlocks skip the FTUX list. Other unlocks during FTUX add the pony once
            // and resave the list.
            if (!isPurchased) {
                if (Singleton<MysteryBoxProbabilityManager>.Instance.IsCollectionInFTUX && !m_UnlockedFTUXPonies.Contains(ponyId)) {
                    m_UnlockedFTUXPonies.Add(ponyId);
                    SaveManager.Instance.Save(string.Format(IS_PONY_UNBOXED, FTUX_PONIES), SaveUtilities.ListToString<string>(m_UnlockedFTUXPonies));
                }
            }
            // Each unlock marks the pony as unboxed, saves that, and then runs the diorama checks.
            SetPonyUnboxed(ponyId, true);
            UpdateDioramaStatus(ponyId);
        }

        public static void DEBUG_UnlockPony(ePocketPonyId ponyId) {
            // Sets and saves the unboxed flag without touching the FTUX list or the dioramas.
            SetPonyUnboxed(ponyId, true);
        }

        public static void LockPony(ePocketPonyId ponyId) {
            // Only the cached and saved flag changes; a pony already in the FTUX list stays there.
            SetPonyUnboxed(ponyId, false);
        }

        public static bool AreAllCharacterPacksPurchased() {
            // Returns true when no non-consumable product exists, since the loop then has nothing
            // to reject.
            IList<NonConsumableStoreProduct> nonConsumableProducts = SingletonComponent<Store>.Instance.GetProductsOfType<NonConsumableStoreProduct>();
            foreach (NonConsumableStoreProduct product in nonConsumableProducts) {
                if (!product.IsPurchased) {
                    return false;                    
                }
            }

            return true;
        }

        public static StoreProduct GetPonyPack(ePocketPonyId ponyId) {
            // the pony id will be same as unitypurchaser name for character packs that contain one pony
            StoreProduct packProduct = SingletonComponent<Store>.Instance.GetProduct(ponyId);
            if (packProduct != null) {
                return packProduct;
            }

            // otherwise go find the pony in the pack definition 
            Pack packDefinition = Singleton<PackDefinition>.Instance.GetPackForItem(ponyId);
            // Falls back to the pack that contains the pony and looks up its product by pack name.
            // Returns null if neither lookup finds anything.
            if (packDefinition != null) {
                return SingletonComponent<Store>.Instance.GetProduct(packDefinition.Name);
            }
            return null;
        }

        #endregion

        #region Private Methods

        public static bool HasPackOnSale() {
            IList<StoreProduct> products = SingletonComponent<Store>.Instance.Products;
            for (int i = 0; i < products.Count; ++i) {
                // One displayed, discounted product that is on sale is enough.
                if (products[i].ShouldDisplayDiscounts && products[i].IsOnSale) {
                    return true;
                }
            }

            bool onSale = false;
            onSale |= BitStorePack.AreOnSale;
            // Boost sales count only while ChallengePrepBoostFTUX is false, and mystery box sales
            // only when a mystery box purchase is required.
            onSale |= (!SaveManager.Instance.ChallengePrepBoostFTUX && BoostStorePack.AreOnSale);
            onSale |= (Singleton<PocketPonyDataManager>.Instance.RequiresMysteryBoxPurchase && MysteryBoxes.MysteryBoxStorePack.AreOnSale);

            return onSale;
        }

        private static bool IsPonyUnboxed(ePocketPonyId ponyId) {
            // Unknown ids read as locked.
            return m_PonyUnlockedState.ContainsKey(ponyId) ? m_PonyUnlockedState[ponyId] : false;
        }

        private static void SetPonyUnboxed(ePocketPonyId ponyId, bool isUnboxed) {
            // Creates the entry if it is missing, updates the cache and saves the flag under the
            // pony's own key.
            if (!m_PonyUnlockedState.ContainsKey(ponyId)) {
                m_PonyUnlockedState.Add(ponyId, false);
            }
            m_PonyUnlockedState[ponyId] = isUnboxed;
            SaveManager.Instance.Save(string.Format(IS_PONY_UNBOXED, ponyId), isUnboxed);
        }

        private static bool IsPonyPurchased(ePocketPonyId ponyId) {
            // A pony with no matching pack or product counts as not purchased.
            StoreProduct packProduct = GetPonyPack(ponyId);
            if (packProduct != null) {
                return packProduct.IsPurchased;
            }
            return false;
        }

        #endregion

        #region Callbacks

        private static void OnPurchaseSucceeded(StoreProduct product) {
            // Non-consumable packs unlock their ponies and give HP, power and projectile boosts
            // plus bits, with each amount looked up by product ID.
            if (product.Type == StoreProduct.eType.NonConsumable) {
                OnPonyPackPurchased(product.ID);
                BoostCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, product.ID, eBoostType.HP);
                BoostCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, product.ID, eBoostType.POWER);
                BoostCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, product.ID, eBoostType.PROJECTILE);
                SingletonComponent<TopHUDController>.Instance.BitUIController.GiveCurrencyNoParticles(PocketPonyCurrencyManager.eCurrencyLocation.STORE, BitCurrencyManager.GetPackAmountCost(product.ID), true);
            }
            // Gems are given for every successful purchase, consumable or not, with the amount
            // looked up by product ID.
            SingletonComponent<TopHUDController>.Instance.GemUIController.GiveCurrencyNoParticles(PocketPonyCurrencyManager.eCurrencyLocation.STORE, GemCurrencyManager.GetPackAmountCost(product.ID), false);
        }

        private static void OnPurchaseRestoreSucceeded() {
            // A restore unlocks the ponies of each purchased non-consumable product but gives no
            // currency.
            foreach (StoreProduct product in SingletonComponent<Store>.Instance.Products) {
                if (product.Type == StoreProduct.eType.NonConsumable && product.IsPurchased) {
                    OnPonyPackPurchased(product.ID);
                }
            }
        }

        private static void OnPonyPackPurchased(string packName) {
            List<ePocketPonyId> ponies = new List<ePocketPonyId>();
            PackDefinitionData.GetPonyPackContents(packName, ref ponies);
            foreach (ePocketPonyId ponyId in ponies) {
                // Ponies are unlocked as purchased, so the FTUX list does not change, but the
                // diorama checks still run for each pony.
                UnlockPony(ponyId, isPurchased: true);
            }

            // The HUD count is refreshed once, after the whole pack.
            SingletonComponent<TopHUDController>.Instance.UpdatePonyCount();
        }

        #endregion

        #region Diorama Functions

        private static void UpdateDioramaStatus(ePocketPonyId ponyId) {
            eSaddlebagDiorama diorama = Singleton<PocketPonyDataManager>.Instance.GetDioramaForPony(ponyId).DioramaId;
            UpdateActiveDioramas(diorama);
            CheckDioramaCompletion(diorama);
        }

        private static void UpdateActiveDioramas(eSaddlebagDiorama diorama) {
            // ad a themed diorama if it does not currently exist and one of its ponies was unlocked
            if (eSaddlebagDiorama.THEMED_DIORAMAS.Contains(diorama) && !eSaddlebagDiorama.DioramaOrderList.Contains(diorama)) {
                eSaddlebagDiorama.Refresh();
            }
        }

        private static void CheckDioramaCompletion(eSaddlebagDiorama diorama) {
            // Runs on every unlock, but only the first completion of a diorama is rewarded (saved),
            // so a restore or a re-unlock grants nothing again.
            string rewardedKey = string.Format(IS_DIORAMA_REWARDED, diorama);
            // The rewarded flag is saved before any reward is granted.
            if (Singleton<PocketPonyDataManager>.Instance.IsDioramaCompleted(diorama) && !SaveManager.Instance.Load(rewardedKey, false)) {
                SaveManager.Instance.Save(rewardedKey, true);
                // Level up all ponies for completing the diorama.
                Singleton<PocketPonyLevellingManager>.Instance.GiveCompletedDioramaPonyRewards(diorama);

                // Both currency rewards scale with this count. With the default values, a 5-pony
                // diorama gives 2 × 5 = 10 gems and 40 × 5 = 200 bits.
                int numPoniesInDiorama = Singleton<PocketPonyDataManager>.Instance.GetPoniesFromDiorama(diorama).Count;

                // give gems for completing diorama
                int gemReward = ConfigurationManager.Instance.GetIntValue("CompletedDioramaGemsPerPony", 2) * numPoniesInDiorama;
                GemCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DioramaReward, gemReward);

                // give bits for completing diorama
                int bitReward = ConfigurationManager.Instance.GetIntValue("CompletedDioramaBitsPerPony", 40) * numPoniesInDiorama;
                BitCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DioramaReward, bitReward);

                // Reset fatigue for all ponies in an unlocked diorama
                List<ePocketPonyId> ponies = Singleton<PocketPonyDataManager>.Instance.GetPoniesFromDiorama(diorama);
                foreach (ePocketPonyId ponyId in ponies) {
                    PocketPonyProgression progression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyId);
                    // Only ponies that are currently fatigued change: their fatigue is reset and
                    // ForceFatigue is set to true.
                    if (progression.IsFatigued) {
                        progression.ResetFatigue();
                        progression.ForceFatigue = true;
                    }
                }
            }
        }

        #endregion
    }
}
