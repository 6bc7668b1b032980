using UnityEngine;

namespace PocketPonies.MysteryBoxes
{
    /// <summary>
    /// Boxes of one kind (BoxType), paid in bits. Bought boxes are pending purchases, which draw ponies the
    /// player does not own yet.
    /// </summary>
    public class MysteryBoxSingleStorePack : MysteryBoxStorePack
    {
        [SerializeField]
        [TypeSafeEnum(typeof(eMysteryBoxType))]
        private string m_BoxType = (string)eMysteryBoxType.NONE;

        public eMysteryBoxType BoxType { get { return (eMysteryBoxType)m_BoxType; } }

        public override string GetPackContentsTypeString()
        {
            return MysteryBoxCurrencyManager.CURRENCY_DICTIONARY[BoxType].ToString();
        }

        public override void PurchasePack()
        {
            MysteryBoxCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, m_PackName, BoxType);
            Singleton<Probabilities.MysteryBoxProbabilityManager>.Instance.SetAsPendingPurchase(GetPackAmountOfItems());
        }
    }
}
