/*
 * Holds three static in-game clocks shared by the whole game. Awake creates and starts the overall
 * play clock, zeroes the stat tracker's last saved playtime mark and creates a dungeon clock that
 * is not started. OnDestroy clears all three clocks.
 */
using LB_Utility.Unity.Clock;
using UnityEngine;

namespace ELLEDEX.StatTrackingSystem
{
    public class GameTimeTracker : MonoBehaviour
    {
        #region Properties

        public static IngameClock IngameTimeClock
        {
            get; private set;
        }
        public static IngameClock HubTimeClock
        {
            get; set;
        }
        public static IngameClock DungeonClock
        {
            get; set;
        }

        #endregion

        #region Event Functions

        private void OnDestroy()
        {
            IngameTimeClock = null;
            HubTimeClock = null;
            DungeonClock = null;
        }

        private void Awake()
        {
            IngameTimeClock = new IngameClock();
            IngameTimeClock.Start();
            // Needs StatTracker.Instance to be set already, or this throws. Resetting the mark
            // makes the first playtime difference count from zero elapsed.
            StatTracker.Instance.ResetLastSavedIngameTime();

            DungeonClock = new IngameClock();
        }

        #endregion
        
    }
}
