using TelraTia.AgeGates;
using TelraTia.UnityIAP;
using UnityEngine;

namespace TelraTia.StoreFront
{
    /// <summary>
    /// A store front's buy button for one product of the store (PackName). It shows the product's price,
    /// and while the product is on sale and shows discounts its original price and a discount tag.
    /// Pressed, it pops the age gate; once a grown-up passes it, it asks the store to buy the product
    /// (the billing service takes it from there), and when the store reports the purchase it thanks the
    /// player with the game's dialog: the views grant the pack as that dialog closes.
    /// </summary>
    public class StorePackController : UIButton
    {
        #region Constants

        private const string PURCHASE_COMPLETE_KEY = "PURCHASE_COMPLETE_MSG";
        private const string CONFIRM_KEY = "CONFIRM_BUTTON_MSG";

        #endregion

        #region Unity Members

        [SerializeField]
        private string m_PackName = string.Empty;

        [SerializeField]
        private BoundedText m_PriceText;

        [SerializeField]
        private BoundedText m_OriginalPriceText;

        [SerializeField]
        private GameObject m_DiscountTag;

        #endregion

        #region Fields

        private AgeGate m_AgeGate = new AgeGate();

        #endregion

        #region Properties

        public string PackName
        {
            get { return m_PackName; }
            set { m_PackName = value; }
        }

        public GameObject DiscountTag { get { return m_DiscountTag; } }

        public BoundedText OriginalPriceText { get { return m_OriginalPriceText; } }

        #endregion

        #region Unity Methods

        protected override void Start()
        {
            base.Start();
            SingletonComponent<Store>.Instance.PurchaseSucceeded += OnPurchaseSucceeded;
            UpdatePackVisual();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (!SingletonComponent<Store>.IsInstanceNull)
            {
                SingletonComponent<Store>.Instance.PurchaseSucceeded -= OnPurchaseSucceeded;
            }
        }

        #endregion

        #region Public Methods

        public override void OnButtonFire()
        {
            base.OnButtonFire();

            if (m_IsEnabled)
            {
                m_AgeGate.Show(Purchase);
            }
        }

        /// <summary>
        /// The age gate this button popped answers nothing any more.
        /// </summary>
        public void DisableAgeGate()
        {
            m_AgeGate.Disable();
        }

        /// <summary>
        /// Shows the discount tag and the original price while the product is on sale and shows discounts.
        /// </summary>
        public void UpdateVisual()
        {
            StoreProduct product = SingletonComponent<Store>.Instance.GetProduct(m_PackName);
            bool showDiscount = product != null && product.IsOnSale && product.ShouldDisplayDiscounts;

            m_DiscountTag.SetActive(showDiscount);
            m_OriginalPriceText.gameObject.SetActive(showDiscount);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Reads the product's prices again and shows them.
        /// </summary>
        protected void UpdatePackVisual()
        {
            StoreProduct product = SingletonComponent<Store>.Instance.GetProduct(m_PackName);
            if (product != null)
            {
                m_PriceText.UpdateText(product.PriceString);
                m_OriginalPriceText.UpdateText(product.OriginalPriceString);
            }

            UpdateVisual();
        }

        #endregion

        #region Private Methods

        private void Purchase()
        {
            SingletonComponent<Store>.Instance.Purchase(m_PackName);
        }

        private void OnPurchaseSucceeded(StoreProduct product)
        {
            if (product.ID == m_PackName)
            {
                FlowManager.Instance.ShowMessageBox(LocalizationManager.Instance.GetLocalizedString(PURCHASE_COMPLETE_KEY),
                                                    LocalizationManager.Instance.GetLocalizedString(CONFIRM_KEY), null, null, () => { });
            }
        }

        #endregion
    }
}
