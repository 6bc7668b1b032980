/*
 * Drives the power level button on a stat page. It picks the first candidate button active in the
 * hierarchy and shows the gem cost on both text variants. It routes the button to LevelUp when the
 * player has enough gems and to the upsell popup when they do not. LevelUp opens the level-up
 * confirmation additively unless CanTriggerPowerLevel is false. ForcePowerLevelPopup routes the
 * button to LevelUp regardless of funds and makes the next LevelUp pass a ForcePowerLevel flag.
 */
using PocketPonies.Upsell;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PowerLevelController : MonoBehaviour
{
    private UIButton m_PowerLevelButton;

    [SerializeField]
    private List<UIButton> m_PowerLevelButtons = new List<UIButton>();

    [SerializeField]
    private BoundedText m_PowerLevelButtonText;

    [SerializeField]
    private BoundedText m_PowerLevelButtonTextIphoneX;

    [SerializeField]
    private GameObject m_PowerLevelAnchor;

    private ePocketPonyId m_PonyId;

    private int m_PowerUpCost;

    /// <summary>
    /// A one-shot flag. LevelUp clears it after adding it to the parameters once.
    /// </summary>
    private bool m_ForcePowerLevel;

    private bool m_CanTriggerPowerLevel = true;

    public UIButton PowerLevelButton => m_PowerLevelButton;

    public int PowerUpCost => m_PowerUpCost;

    public bool CanTriggerPowerLevel
    {
        get
        {
            return m_CanTriggerPowerLevel;
        }
        set
        {
            m_CanTriggerPowerLevel = value;
        }
    }

    private void OnDestroy()
    {
        if (m_PowerLevelButton != null)
        {
            m_PowerLevelButton.ButtonFiredResponse -= LevelUp;
            m_PowerLevelButton.ButtonFiredResponse -= OpenUpsellPopUp;
        }
    }

    public void Initialize(PocketPonyProgression progression)
    {
        m_PonyId = progression.PonyId;
        SetPowerLevelButton();
        // This is null when none of the candidate buttons were active in the hierarchy when first
        // looked up.
        if (m_PowerLevelButton == null)
        {
            Debug.LogError("Power level button not found!");
            return;
        }
        // Removing a delegate that is not subscribed does nothing in C#. So repeated Initialize
        // calls leave at most one of the two handlers attached.
        m_PowerLevelButton.ButtonFiredResponse -= LevelUp;
        m_PowerLevelButton.ButtonFiredResponse -= OpenUpsellPopUp;
        int costToLevelUp = Singleton<PocketPonyLevellingManager>.Instance.GetCostToLevelUp(m_PonyId, typeof(GemCurrency));
        // A cost of 0 or less hides the anchor and attaches no handler.
        if (costToLevelUp > 0)
        {
            if (!m_PowerLevelAnchor.activeSelf)
            {
                m_PowerLevelAnchor.SetActive(value: true);
            }
            m_PowerUpCost = costToLevelUp;
            m_PowerLevelButtonText.UpdateText(m_PowerUpCost.ToString());
            m_PowerLevelButtonTextIphoneX.UpdateText(m_PowerUpCost.ToString());
            // Funds are checked only here. For example, with a cost of 50 and 40 gems the button
            // opens the upsell, and it keeps doing so until Initialize runs again.
            if (GemCurrencyManager.GetFundsAmount() >= m_PowerUpCost)
            {
                m_PowerLevelButton.ButtonFiredResponse += LevelUp;
            }
            else
            {
                m_PowerLevelButton.ButtonFiredResponse += OpenUpsellPopUp;
            }
        }
        else if (m_PowerLevelAnchor.activeSelf)
        {
            m_PowerLevelAnchor.SetActive(value: false);
        }
    }

    public void ForcePowerLevelPopup()
    {
        SetPowerLevelButton();
        m_PowerLevelButton.ButtonFiredResponse -= LevelUp;
        m_PowerLevelButton.ButtonFiredResponse -= OpenUpsellPopUp;
        // Attaches LevelUp whatever the gem balance is.
        m_PowerLevelButton.ButtonFiredResponse += LevelUp;
        m_ForcePowerLevel = true;
    }

    private void LevelUp()
    {
        // When triggering is blocked, the tap does nothing and the force flag stays set for the
        // next allowed call.
        if (m_CanTriggerPowerLevel)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("PonyToLevel", m_PonyId);
            parameters.Add("IsPowerupLevel", "IsPowerupLevel");
            if (m_ForcePowerLevel)
            {
                parameters.Add("ForcePowerLevel", true);
                m_ForcePowerLevel = false;
            }
            FlowManager.Instance.TriggerAction("GO_TO_LEVEL_UP_CONFIRMATION", parameters, null, LoadSceneMode.Additive);
        }
    }

    private void OpenUpsellPopUp()
    {
        FlowManager.Instance.TriggerUpsell(UpsellView.eUpsellType.INSUFFICIENT_GEMS);
    }

    private void SetPowerLevelButton()
    {
        // The button is cached on first lookup. Later changes in which candidate is active do not
        // switch it.
        if (m_PowerLevelButton == null)
        {
            foreach (UIButton button in m_PowerLevelButtons)
            {
                if (button.gameObject.activeInHierarchy)
                {
                    m_PowerLevelButton = button;
                    break;
                }
            }
        }
    }
}
