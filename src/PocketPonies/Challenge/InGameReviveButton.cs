using System.Collections.Generic;
using Budge.Advertisements;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The button over a fainted pony in battle: shown while the pony is fatigued, it calls for backup for
    /// that pony.
    /// </summary>
    public class InGameReviveButton : MonoBehaviour
    {
        private const string FLOW_CALL_FOR_BACKUP = "GO_TO_CALL_FOR_BACKUP";
        private const string PARAM_ELEMENT_ID = "ELMENT_ID";
        private const string PARAM_FAINTED_PONY = "FAINTED_PONY";
        private const string AD_LOCATION_UNLOCKED = "CallForBackupUnlockedAD";
        private const string AD_LOCATION_LOCKED = "CallForBackupLockedAD";

        [SerializeField]
        private UIButton m_Button = null;

        private PocketPonyProgression m_Progression;
        private eElementId m_Element = eElementId.NONE;

        /// <summary>
        /// Whether the call for backup's rewarded ad is ready to show, for an owned pony and for a locked one.
        /// </summary>
        public static bool IsAdPreloaded_Unlocked { get { return AdvertisementHelper.CanShowAdvertisement(AD_LOCATION_UNLOCKED); } }
        public static bool IsAdPreloaded_Locked { get { return AdvertisementHelper.CanShowAdvertisement(AD_LOCATION_LOCKED); } }

        public void Initialize(PocketPonyProgression progression, eElementId element)
        {
            m_Element = element;
            Initialize(progression);
        }

        public void Initialize(PocketPonyProgression progression)
        {
            m_Progression = progression;
            m_Button.ButtonFiredResponse -= OnButtonFired;
            m_Button.ButtonFiredResponse += OnButtonFired;
            Refresh();
        }

        public void Refresh()
        {
            gameObject.SetActive(m_Progression != null && m_Progression.IsFatigued);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnButtonFired()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(PARAM_ELEMENT_ID, (string)m_Element);
            parameters.Add(PARAM_FAINTED_PONY, (string)m_Progression.PonyId);
            FlowManager.Instance.TriggerAction(FLOW_CALL_FOR_BACKUP, parameters);
        }
    }
}
