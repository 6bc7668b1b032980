/*
 * Moves the XP bar of a backup display pony to a fixed offset while the bar is locked, and back to
 * its local origin once it is unlocked.
 */
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.Challenge.CallForBackup
{
    public class BackupPony : DisplayPony
    {
        #region Serialized Fields

        private static Vector3 LOCKED_XP_OFFSET = new Vector3(14, -9, 0);

        #endregion

        #region Implementation

        #region Private Methods

        protected override void ToggleXPBarLock(bool isLocked)
        {
            base.ToggleXPBarLock(isLocked);
            m_XPBar.transform.localPosition = isLocked ? LOCKED_XP_OFFSET : Vector3.zero ;
        }

        #endregion

        #endregion
    }
}
