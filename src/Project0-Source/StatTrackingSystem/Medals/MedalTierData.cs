/*
 * Serializable inspector data for one medal tier. It holds the tier enum, an icon, a localized
 * name and description, the stat value needed to unlock the tier, the stat that counts how often
 * the tier was earned, and the pursuit points it is worth. Medal assets compare stat values
 * against iUnlockAmount, and StatTrackingData.AddEarnedMedalTier increments the count stat.
 */
using LB_Utility.Unity;   
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization;

namespace ELLEDEX.StatTrackingSystem
{
    [System.Serializable]
    public class MedalTierData
    {
        #region Structs / Enums

        public enum MedalTier
        {
            Tier1,
            Tier2,
            Tier3,
            Tier4,
        }
        
        #endregion
        
        #region Properties

        public Sprite Icon => m_imgIcon;

        public int iUnlockAmount => m_iUnlockAmount;
        public MedalTier eMedalTier => m_eMedalTier;
        public GameplayStat_SO TierEarnedAmountStatSO => m_tierEarnedAmountStatSO;
        public int iPursuitPoints => m_iPursuitPoints;

        #endregion
        
        #region Inspector Fields

        [SerializeField]
        private MedalTier m_eMedalTier = default;
        
        [SerializeField]
        private Sprite m_imgIcon = null;
        
        [SerializeField]
        private LocalizedString m_localizedName = null;

        [SerializeField]
        private LocalizedString m_localizedDescription = null;
        
        [SerializeField]
        private int m_iUnlockAmount;

        /// <summary>
        /// A counter stat that goes up by one for each award. MedalBase_SO multiplies its lifetime
        /// value by m_iPursuitPoints.
        /// </summary>
        [SerializeField]
        private GameplayStat_SO m_tierEarnedAmountStatSO = null;

        [SerializeField, Min(0)]
        private int m_iPursuitPoints;
        
        #endregion
        
        #region Constructor

        /// <summary>
        /// Presets pursuit points by tier: 10, 25, 50 or 100. Any other enum value, such as a cast
        /// integer, throws NotImplementedException.
        /// </summary>
        public MedalTierData(MedalTier _eMedalTier)
        {
            m_eMedalTier = _eMedalTier;

            switch (_eMedalTier)
            {
                case MedalTier.Tier1:
                    m_iPursuitPoints = 10;
                    break;
                case MedalTier.Tier2:
                    m_iPursuitPoints = 25;
                    break;
                case MedalTier.Tier3:
                    m_iPursuitPoints = 50;
                    break;
                case MedalTier.Tier4:
                    m_iPursuitPoints = 100;
                    break;
                
                default:
                    throw new System.NotImplementedException();
            }
        }
        
        #endregion
        
        #region Interface

        /// <summary>
        /// Resolved on each call for the locale that is selected at that moment.
        /// </summary>
        public string strGetName()
        {
            return m_localizedName.GetLocalizedString();
        }

        public string strGetDescription()
        {
            return m_localizedDescription.GetLocalizedString();
        }

        #endregion
    }
}
