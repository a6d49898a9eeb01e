/*
 * EnterIngame reads the save file into SaveLoadManager before raising the static event, so its
 * handlers can read saved data; OnDestroy drops all handlers, as the static event outlives the
 * scene.
 */
using System;
using UnityEngine;

namespace ELLEDEX.SaveLoad
{
    public class GameProgressionLoader : MonoBehaviour
    {
        #region Events

        public static event Action OnStartStatTrackingInitialization;

        #endregion

        #region Event Functions

        private void OnDestroy()
        {
            OnStartStatTrackingInitialization = null;
        }

        #endregion

        #region Interface

        public void EnterIngame()
        {
            SaveLoadManager.Instance.LoadProgressionFromStorage();
            OnStartStatTrackingInitialization?.Invoke();
        }

        #endregion
    }
}
