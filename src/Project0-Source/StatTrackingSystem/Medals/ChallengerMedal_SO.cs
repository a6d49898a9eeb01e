/*
 * A medal variant whose top tier also requires a shared bool to be true. The lower tiers follow
 * the base threshold rule on the checked stat.
 */
using LB_Utility.Unity.ScriptableObjectVariables;
using UnityEngine;

namespace ELLEDEX.StatTrackingSystem
{
    [CreateAssetMenu(menuName = "StatTracking/Medal/Challenger", fileName = "Medal_Challenger")]
    public class ChallengerMedal_SO : MedalBase_SO
    {
        #region Inspector Fields

        /// <summary>
        /// Read only when the stat reaches tier four's threshold, so it must be assigned by then.
        /// </summary>
        [SerializeField]
        private BoolReference m_allModifierActive = null;

        #endregion
        
        #region Interface

        public override MedalTierData GetMedalTier(StatTrackingData _statTrackingData)
        {
            int iOwnStatValue = _statTrackingData.iGetStatValue(m_checkStatSO);

            // If the bool is false, control falls through. With tier three at 10, tier four at 20
            // and a value of 25, the result is tier three.
            if (iOwnStatValue >= m_medalTierFour.iUnlockAmount && m_allModifierActive.Value)
            {
                return m_medalTierFour;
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
