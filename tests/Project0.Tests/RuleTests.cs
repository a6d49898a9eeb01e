/*
 * Checks each add behaviour's merge rule, the extra conditions of three medal types, the guards
 * against calls in the wrong tracking state, and startup when the stat label loads nothing; only
 * the last two load a scene.
 */
using LB_Utility.Unity.ScriptableObjectVariables;
using UnityEngine;
using Xunit;

namespace ELLEDEX.StatTrackingSystem.Tests
{
    public class RuleTests : SceneTest
    {
        [Fact]
        public void Add_MergesByEachStatsRule_IntsAndDoubles()
        {
            GameplayStat_SO addSO = CreateStat(), lowerSO = CreateStat(GameplayStat_SO.AddBehavior.ReplaceIfLower);
            StatTrackingData lifetimeData = new();

            foreach (int iRunValue in new[] { 50, 70, 40 })
            {
                StatTrackingData runData = new();
                runData.ModifyStat(addSO, iRunValue);
                runData.ModifyStat(lowerSO, iRunValue);
                // The double overload on the same stat; the expected values show it is kept apart
                // from the int.
                runData.ModifyStat(addSO, iRunValue + 0.5);
                runData.ModifyStat(lowerSO, iRunValue + 0.5);
                lifetimeData.Add(runData);
            }

            // Add sums the runs: 50+70+40=160 and 50.5+70.5+40.5=161.5. ReplaceIfLower keeps 40
            // and 40.5, not 0, so an empty lifetime must take the first run's value.
            Assert.Equal(160, lifetimeData.iGetStatValue(addSO));
            Assert.Equal(40, lifetimeData.iGetStatValue(lowerSO));
            Assert.Equal(161.5, lifetimeData.dGetStatValue(addSO));
            Assert.Equal(40.5, lifetimeData.dGetStatValue(lowerSO));
        }

        [Fact]
        public void MedalTypes_ApplyTheirOwnRules()
        {
            GameplayStat_SO checkSO = CreateStat(), finalSchoolmateSO = CreateStat();
            GameplayStat_SO phase1SO = CreateStat(), phase2SO = CreateStat(), phase3SO = CreateStat();
            BoolReference allModifierActive = new();
            ChallengerMedal_SO challengerSO = CreateMedal<ChallengerMedal_SO>(("m_checkStatSO", checkSO), ("m_allModifierActive", allModifierActive));
            SchoolmateMedal_SO schoolmateSO = CreateMedal<SchoolmateMedal_SO>(("m_checkStatSO", checkSO), ("m_finalSchoolmateCheckStatSO", finalSchoolmateSO));
            ChampionMedal_SO championSO = CreateMedal<ChampionMedal_SO>(("m_checkStatSO", checkSO), ("m_finalBossPhase1StatSO", phase1SO),
                                                                       ("m_finalBossPhase2StatSO", phase2SO), ("m_finalBossPhase3StatSO", phase3SO));
            StatTrackingData data = new();
            // At 4, every tier's unlock amount (1 to 4) is met, so any lower result comes from
            // each medal's own conditions.
            data.ModifyStat(checkSO, 4);

            Assert.Same(challengerSO.MedalTierThree, challengerSO.GetMedalTier(data));
            Assert.Same(schoolmateSO.MedalTierThree, schoolmateSO.GetMedalTier(data));
            Assert.Same(championSO.MedalTierOne, championSO.GetMedalTier(data));

            // The medal holds this same instance, so setting Value here is what the Challenger
            // medal sees.
            allModifierActive.Value = true;
            data.ModifyStat(finalSchoolmateSO, 1);
            data.ModifyStat(phase1SO, 2);
            Assert.Same(challengerSO.MedalTierFour, challengerSO.GetMedalTier(data));
            Assert.Same(schoolmateSO.MedalTierFour, schoolmateSO.GetMedalTier(data));
            Assert.Same(championSO.MedalTierTwo, championSO.GetMedalTier(data));
            // Champion is expected to rise one tier for each boss phase stat set, ending at tier
            // four.
            data.ModifyStat(phase2SO, 3);
            Assert.Same(championSO.MedalTierThree, championSO.GetMedalTier(data));
            data.ModifyStat(phase3SO, 4);
            Assert.Same(championSO.MedalTierFour, championSO.GetMedalTier(data));
        }

        [Fact]
        public void TrackingState_GuardsLogAndChangeNothing()
        {
            GameplayStat_SO statSO = CreateStat();
            StatTracker statTracker = LoadScene();
            int iEventCount = 0;
            statTracker.OnStatTrackingStarted += (_data, _bDiscard) => iEventCount++;
            statTracker.OnStatTrackingPaused += (_data, _bDiscard) => iEventCount++;
            statTracker.OnStatTrackingStopped += (_data, _bDiscard) => iEventCount++;

            // Before any start, pause and stop are expected to log an error and raise nothing.
            statTracker.PauseTracking();
            statTracker.StopTracking(true);
            statTracker.StartTracking();
            StatTrackingData runtimeData = statTracker.RuntimeStats;
            // A second start while active is expected to log an error and keep the first run's
            // data.
            statTracker.StartTracking(new StatTrackingData());
            Assert.Contains("already active", m_errorLog.ToString());
            statTracker.StopTracking(true);
            // Stopping again with false must not clear the successful flag set by the first stop.
            statTracker.StopTracking(false);
            statTracker.PauseTracking();

            Assert.Contains("not active (State: Stopped)", m_errorLog.ToString());
            Assert.Same(runtimeData, statTracker.RuntimeStats);
            Assert.True(runtimeData.m_bRunSuccessful);
            Assert.Equal(2, iEventCount);
        }

        [Fact]
        public void StatLabelThatLoadsNothing_LogsAndStillStarts()
        {
            // Set before LoadScene, whose ??= keeps it; with nothing registered under this test's
            // label, the load finds nothing.
            m_totalPlaytimeStatSO = CreateStat(_bRegister: false);
            StatTracker statTracker = LoadScene();

            Assert.Contains("Failed to load Gameplay Stats!", m_errorLog.ToString());
            Assert.Same(statTracker, StatTracker.Instance);
            // Even the playtime stat handed over by field is not expected among the GUID lookups.
            Assert.False(statTracker.bTryGetStatSO(m_totalPlaytimeStatSO.strGuid, out _));
            Assert.NotNull(statTracker.LifeTimeStats);
        }
    }
}
