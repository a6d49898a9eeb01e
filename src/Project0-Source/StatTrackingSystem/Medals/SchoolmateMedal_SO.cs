/*
 * A medal variant whose top tier also requires a second stat, the final schoolmate stat, to be at
 * least one. All other tiers follow the base threshold rule on the checked stat.
 */
using UnityEngine;

namespace ELLEDEX.StatTrackingSystem
{
    
    [CreateAssetMenu(menuName = "StatTracking/Medal/Schoolmate", fileName = "Medal_Schoolmate")]
    public class SchoolmateMedal_SO : MedalBase_SO
    {
        #region Inspector Fields

        /// <summary>
        /// If left null, this reads as zero, so tier four cannot be awarded.
        /// </summary>
        [SerializeField]
        protected GameplayStat_SO m_finalSchoolmateCheckStatSO = null;
        
        #endregion
        
        #region Interface

        public override MedalTierData GetMedalTier(StatTrackingData _statTrackingData)
        {
            int iOwnStatValue = _statTrackingData.iGetStatValue(m_checkStatSO);

            // If tier four's threshold is met but the second stat is zero, control falls through
            // to tier three. Tier three then matches as long as its threshold is no higher than
            // tier four's.
            if (iOwnStatValue >= m_medalTierFour.iUnlockAmount)
            {
                // is final schoolmate?
                int iFinalSchoolmateDefeat = _statTrackingData.iGetStatValue(m_finalSchoolmateCheckStatSO);
                if (iFinalSchoolmateDefeat >= 1)
                {
                    return m_medalTierFour;    
                }
            }
            
            if (iOwnStatValue >= m_medalTierThree.iUnlockAmount)
            {
                return m_medalTierThree;
            }
        
            if (iOwnStatValue >= m_medalTierTwo.iUnlockAmount)
            {
                return m_medalTierTwo;
            }
        
            if (iOwnStatValue >= m_medalTierOne.iUnlockAmount)
            {
                return m_medalTierOne;
            }

            return null;
        }
        
        #endregion
        
    }
}
