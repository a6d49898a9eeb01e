/*
 * A medal variant where each tier reads a different stat. Tier four reads the phase three stat,
 * tier three reads phase two, tier two reads phase one and tier one reads the base checked stat.
 */
using UnityEngine;

namespace ELLEDEX.StatTrackingSystem
{
    public class ChampionMedal_SO : MedalBase_SO
    {
        #region Inspector Fields

        /// <summary>
        /// A null stat field reads as zero through iGetStatValue, so that tier is then earned only
        /// if its threshold is zero or less.
        /// </summary>
        [SerializeField]
        private GameplayStat_SO m_finalBossPhase1StatSO = default;

        [SerializeField]
        private GameplayStat_SO m_finalBossPhase2StatSO = default;

        [SerializeField]
        private GameplayStat_SO m_finalBossPhase3StatSO = default;

        #endregion
        
        #region Interface

        /// <summary>
        /// Checks run from the highest tier down and stop at the first threshold that is met. With
        /// tier four's threshold at 1, a single phase three value yields tier four whatever the
        /// other stats hold. Returns null when no threshold is met.
        /// </summary>
        public override MedalTierData GetMedalTier(StatTrackingData _statTrackingData)
        {
            int iValuePhase3 = _statTrackingData.iGetStatValue(m_finalBossPhase3StatSO);
        
            if (iValuePhase3 >= m_medalTierFour.iUnlockAmount)
            {
                return m_medalTierFour;
            }
        
            int iValuePhase2 = _statTrackingData.iGetStatValue(m_finalBossPhase2StatSO);
        
            if (iValuePhase2 >= m_medalTierThree.iUnlockAmount)
            {
                return m_medalTierThree;
            }
        
            int iValuePhase1 = _statTrackingData.iGetStatValue(m_finalBossPhase1StatSO);

            if (iValuePhase1 >= m_medalTierTwo.iUnlockAmount)
            {
                return m_medalTierTwo;
            }
            
            int iValueDefeat = _statTrackingData.iGetStatValue(m_checkStatSO);

            if (iValueDefeat >= m_medalTierOne.iUnlockAmount)
            {
                return m_medalTierOne;
            }
            
            return null;
        }
        
        #endregion
        
    }
}
