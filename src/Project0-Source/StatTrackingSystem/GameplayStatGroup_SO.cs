/*
 * Picks, from a list of stats filled in the inspector, the stat with the highest lifetime integer
 * value. Values are read through StatTracker.Instance.
 */
using UnityEngine;

namespace ELLEDEX.StatTrackingSystem
{
    [CreateAssetMenu(menuName = "StatTracking/Stat Group", fileName = "GameplayStatGroup_NAME")]
    public class GameplayStatGroup_SO : ScriptableObject
    {
        [SerializeField]
        private GameplayStat_SO[] m_arGameplayStats = null;

        /// <summary>
        /// Returns null when the list is null, empty or holds only nulls. With
        /// _bGreaterZeroValuesOnly, stats at zero or below are skipped, so a group whose stats are
        /// all untouched also returns null.
        /// </summary>
        public GameplayStat_SO GetHighestStat(bool _bGreaterZeroValuesOnly = true)
        {
            if (m_arGameplayStats == null)
            {
                return null;
            }

            int iLength = m_arGameplayStats.Length;

            if (iLength == 0)
            {
                return null;
            }
        
            int iHighestValue = int.MinValue;
            GameplayStat_SO highestStat = null;
        
            for (int i = 0; i < iLength; i++)
            {
                GameplayStat_SO statSO = m_arGameplayStats[i];

                if (statSO == null)
                {
                    continue;
                }

                int iValue = StatTracker.Instance.LifeTimeStats.iGetStatValue(statSO);
            
                // Strict greater-than keeps the first stat on a tie. For values 3, 5, 5 the second
                // entry is returned.
                if (iValue > iHighestValue)
                {
                    if (iValue <= 0 && _bGreaterZeroValuesOnly)
                    {
                        continue;
                    }

                    iHighestValue = iValue;
                    highestStat = statSO;
                }
            }

            return highestStat;
        }
    }
}
