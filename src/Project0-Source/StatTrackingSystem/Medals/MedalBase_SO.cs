/*
 * A generic medal asset that maps one stat's value to the highest of four tiers whose unlock
 * amount it reaches. It also totals pursuit points from how many times each tier has been earned
 * in the lifetime stats. Subclasses override GetMedalTier to change what each tier checks, and
 * they reuse the protected tier fields.
 */
using UnityEngine;

namespace ELLEDEX.StatTrackingSystem
{
    [CreateAssetMenu(menuName = "StatTracking/Medal/Generic", fileName = "Medal_Generic")]
    public class MedalBase_SO : ScriptableObject
    {
        #region Properties

        public MedalTierData MedalTierOne => m_medalTierOne;
        public MedalTierData MedalTierTwo => m_medalTierTwo;
        public MedalTierData MedalTierThree => m_medalTierThree;
        public MedalTierData MedalTierFour => m_medalTierFour;

        #endregion
        
        #region Inspector Fields

        [Tooltip("The Stat that is checked to award this Medal.")]
        [SerializeField]
        protected GameplayStat_SO m_checkStatSO = null;
        
        /// <summary>
        /// Each tier is built with its enum value, so MedalTierData presets its default pursuit
        /// points. Values saved in the asset through the inspector replace these defaults.
        /// </summary>
        [SerializeField]
        protected MedalTierData m_medalTierOne = new(MedalTierData.MedalTier.Tier1);
        [SerializeField]
        protected MedalTierData m_medalTierTwo = new(MedalTierData.MedalTier.Tier2);
        [SerializeField]
        protected MedalTierData m_medalTierThree = new(MedalTierData.MedalTier.Tier3);
        [SerializeField]
        protected MedalTierData m_medalTierFour = new(MedalTierData.MedalTier.Tier4);

        #endregion

        #region Interface

        /// <summary>
        /// Tests from tier four down, so the unlock amounts are meant to rise by tier. With amounts
        /// 5, 10, 20 and 40 and a value of 25, the result is tier three. A value below tier one
        /// returns null, and a null stat reads as zero.
        /// </summary>
        public virtual MedalTierData GetMedalTier(StatTrackingData _statTrackingData)
        {
            int iOwnStatValue = _statTrackingData.iGetStatValue(m_checkStatSO);

            if (iOwnStatValue >= m_medalTierFour.iUnlockAmount)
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

        /// <summary>
        /// Multiplies each tier's earned count, read from its TierEarnedAmountStatSO in the
        /// lifetime stats, by that tier's pursuit points. Tier one earned 3 times at 10 points plus
        /// tier two earned once at 25 points gives 55. Lifetime stats must be loaded first.
        /// </summary>
        public int iGetEarnedPursuitPointsForMedal()
        {
            int iEarnedPursuitPoints = 0;

            void AddEarnedPursuitPoints(MedalTierData _medalTierData)
            {
                int iAmount = StatTracker.Instance.LifeTimeStats.iGetStatValue(_medalTierData.TierEarnedAmountStatSO);
                
                iEarnedPursuitPoints += iAmount * _medalTierData.iPursuitPoints;
            }
            
            AddEarnedPursuitPoints(m_medalTierOne);
            AddEarnedPursuitPoints(m_medalTierTwo);
            AddEarnedPursuitPoints(m_medalTierThree);
            AddEarnedPursuitPoints(m_medalTierFour);

            return iEarnedPursuitPoints;
        }

        #endregion
        
    }
}
