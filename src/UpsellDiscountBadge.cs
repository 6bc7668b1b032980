/*
 * Shows a discount label and countdown on a pony's badge when that pony is the current upsell
 * pony. Initialize splits the upsell text into a first word and the rest, shows the timer while
 * time remains, and hides the m_DisabledText meshes; OnDisable shows them again. Update refreshes
 * the countdown only while the pony is still the upsell pony and TimeUtilities reports that the
 * shown time is stale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PocketPonies;
using PocketPonies.Utilities;

public class UpsellDiscountBadge : MonoBehaviour
{
    [SerializeField]
    private BoundedText m_DiscountText1;

    [SerializeField]
    private BoundedText m_DiscountText2;

    [SerializeField]
    private BoundedText m_TimerText;

    [SerializeField]
    private Transform m_SingleWordAnchor;

    [SerializeField]
    private List<TextMesh> m_DisabledText = new List<TextMesh>();

    /// <summary>
    /// Set by Initialize; Update compares it with the current upsell pony every frame.
    /// </summary>
    private ePocketPonyId m_PonyId = ePocketPonyId.NONE;
    /// <summary>
    /// Last time written to the timer text; it starts at zero, so the first Update compares against
    /// an empty span.
    /// </summary>
    private TimeSpan m_PreviousTime = new TimeSpan();

    private void Update()
    {
        if (m_TimerText != null
             && m_PonyId == UpsellUtilities.Instance.CurrentUpsellPony
             && TimeUtilities.ShouldUpdateTime(m_PreviousTime, UpsellUtilities.Instance.PonyUpsellRemainingTime))
        {
            m_PreviousTime = UpsellUtilities.Instance.PonyUpsellRemainingTime;
            m_TimerText.UpdateText(TimeUtilities.GetTimerString(m_PreviousTime));
        }
    }

    private void OnDisable()
    {
        foreach (TextMesh textMesh in m_DisabledText)
        {
            textMesh.gameObject.SetActive(true);
        }
    }

    public void Initialize(ePocketPonyId ponyId)
    {
        m_PonyId = ponyId;

        // For any other pony nothing is shown or changed.
        if (m_PonyId == UpsellUtilities.Instance.CurrentUpsellPony)
        {
            string upsellText = UpsellUtilities.Instance.GetUpsellText();
            string[] words = upsellText.Split(' ');

            // Split always returns at least one element, so this runs for every text; it hides the
            // second line until the check below turns it back on.
            if (words.Length >= 1)
            {
                m_DiscountText1.gameObject.SetActive(true);
                m_DiscountText2.gameObject.SetActive(false);
                m_DiscountText1.UpdateText(words[0]);
            }

            if (words.Length >= 2)
            {
                m_DiscountText2.gameObject.SetActive(true);

                string discountText2 = string.Empty;

                for (int i = 1; i < words.Length; ++i)
                {
                    // Words from index 3 on get a leading space, while words 1 and 2 are joined
                    // directly: "SAVE 50 % OFF" gives "SAVE" and "50% OFF".
                    if (i > 2)
                    {
                        discountText2 += " ";
                    }
                    discountText2 += words[i];
                }

                m_DiscountText2.UpdateText(discountText2);
            }
            else
            {
                // Only a single word, positioned it closer to center
                m_DiscountText1.transform.position = m_SingleWordAnchor.position;
            }

            // The timer is shown only while time remains; otherwise its active state is left as it
            // was.
            if (UpsellUtilities.Instance.PonyUpsellRemainingTime.TotalSeconds > 0)
            {
                m_TimerText.gameObject.SetActive(true);
                m_TimerText.UpdateText(TimeUtilities.GetTimerString(UpsellUtilities.Instance.PonyUpsellRemainingTime));
            }

            // These meshes stay hidden while the badge is shown, and OnDisable reactivates them.
            foreach (TextMesh textMesh in m_DisabledText)
            {
                textMesh.gameObject.SetActive(false);
            }
        }
    }
}
