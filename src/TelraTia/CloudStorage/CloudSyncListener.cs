using UnityEngine;

namespace TelraTia.CloudStorage
{
    /// <summary>
    /// Added beside SaveManager with its first cloud key: pushes the cloud values when the app goes
    /// to the background or quits.
    /// </summary>
    public class CloudSyncListener : MonoBehaviour
    {
        #region UNITY METHODS

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                PushCloudValues();
            }
        }

        void OnApplicationQuit()
        {
            PushCloudValues();
        }

        #endregion

        #region FUNCTIONS

        private void PushCloudValues()
        {
            if (!SaveManager.IsInstanceNull)
            {
                SaveManager.Instance.PushCloudValues();
            }
        }

        #endregion
    }
}
