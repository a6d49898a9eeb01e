/*
 * Defines one trackable stat as an asset. It holds a GUID, which StatTracker uses as the lookup
 * and save key, along with a localized name, a description and a rule for merging run values into
 * lifetime totals.
 */
using ELLEDEX.Loca;
using LB_Utility.Unity;
using UnityEngine;

namespace ELLEDEX.StatTrackingSystem
{
    [CreateAssetMenu(menuName = "StatTracking/Gameplay Stat", fileName = "GameplayStat_NAME")]
    public class GameplayStat_SO : ScriptableObject, IAssetGuidProvider
    {
        /// <summary>
        /// Read by StatTrackingData.Add. Add sums the values, while ReplaceIfLower keeps the
        /// smaller value and treats zero as empty.
        /// </summary>
        public enum AddBehavior
        {
            Add,
            ReplaceIfLower,
        }

        /// <summary>
        /// Saved stats refer to this asset by this value. If two assets share a GUID, the one
        /// loaded later replaces the other in StatTracker's lookup.
        /// </summary>
        [SerializeField]
        private string m_strGUID = null;
        [SerializeField]
        private CustomLocalizedString m_statName = null;
        [SerializeField, TextArea]
        private string m_strDescription = null;
        [SerializeField]
        private AddBehavior m_eAddBehavior = AddBehavior.Add;

        public CustomLocalizedString StatName => m_statName;
        internal AddBehavior eAddBehavior => m_eAddBehavior;
        public string strDescription => m_strDescription;

        #region IAssetGuidProvider Interface

        public string strGuid { get => m_strGUID; set => m_strGUID = value; }
    
        #endregion

    }
}
