/*
 * Drives a scene-loaded tracker as the game would and asserts its events, values and save
 * contents. Several tests unload and load again; a new SaveLoadManager starts empty, so only what
 * reached Progression.json comes back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ELLEDEX.SaveLoad;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Xunit;

namespace ELLEDEX.StatTrackingSystem.Tests
{
    public class StatTrackingTests : SceneTest
    {
        [Fact]
        public void StartUp_LoadsLabelledStatsByGuid()
        {
            GameplayStat_SO statSO = CreateStat();
            // Without entering ingame: the labelled stats are expected to be loaded during awake.
            StatTracker statTracker = LoadScene(false);

            Assert.Same(statTracker, StatTracker.Instance);
            // The lookup is expected to return the very same asset, found by its GUID.
            Assert.True(statTracker.bTryGetStatSO(statSO.strGuid, out GameplayStat_SO foundSO));
            Assert.Same(statSO, foundSO);
        }

        [Fact]
        public void EnteringIngame_LoadsLifetimeStatsAndDropsUnknownKeys()
        {
            GameplayStat_SO statSO = CreateStat();
            // Not registered, so the tracker does not know it; its saved value is expected to be
            // dropped on load.
            GameplayStat_SO unknownSO = CreateStat(_bRegister: false);
            StatTracker statTracker = LoadScene();
            Assert.Equal(0, statTracker.LifeTimeStats.iGetStatValue(statSO));
            // Outside a run, so both changes go straight to the lifetime stats.
            statTracker.ModifyStat(statSO, 5);
            statTracker.ModifyStat(unknownSO, 7);
            // Only SaveProgressionToStorage is called, so the test expects the lifetime stats to
            // be stored during the save.
            SaveLoadManager.Instance.SaveProgressionToStorage();
            UnloadScene();

            // A new SaveLoadManager starts with empty memory, so the value can only come back from
            // the file.
            statTracker = LoadScene(false);
            StatTrackingData loadedData = null;
            // Subscribed before EnterIngame, which is why the scene was loaded without entering.
            statTracker.OnLifetimeStatsLoaded += _data => loadedData = _data;
            m_gameProgressionLoader.EnterIngame();

            Assert.Same(statTracker.LifeTimeStats, loadedData);
            Assert.Equal(5, loadedData.iGetStatValue(statSO));
            Assert.Equal(0, loadedData.iGetStatValue(unknownSO));
        }

        [Fact]
        public void TrackingARun_RaisesEachEvent()
        {
            GameplayStat_SO statSO = CreateStat();
            StatTracker statTracker = LoadScene();
            StatTrackingData givenData = new();
            List<string> liEvents = new();
            statTracker.OnStatTrackingStarted += (_data, _bDiscard) => liEvents.Add($"started {_data == givenData}");
            statTracker.OnStatTrackingPaused += (_data, _bDiscard) => liEvents.Add("paused");
            statTracker.OnStatTrackingStopped += (_data, _bDiscard) => liEvents.Add($"stopped {_data.m_bRunSuccessful} {_bDiscard}");

            statTracker.StartTracking(givenData);
            statTracker.ModifyStat(statSO, 2);
            statTracker.PauseTracking();
            // Starting without data after a pause is expected to resume the same run, hence the
            // second "started True".
            statTracker.StartTracking();
            // The first flag shows as m_bRunSuccessful, and the second as the handlers' discard
            // flag.
            statTracker.StopTracking(true, true);

            Assert.Equal(new[] { "started True", "paused", "started True", "stopped True True" }, liEvents);
            Assert.Equal(2, givenData.iGetStatValue(statSO));
            Assert.Equal(0, statTracker.LifeTimeStats.iGetStatValue(statSO));
        }

        [Fact]
        public void FinishingARun_MergesAndSavesOrDrops()
        {
            GameplayStat_SO statSO = CreateStat();
            StatTracker statTracker = LoadScene();
            StatTrackingData updatedData = null;
            statTracker.OnLifetimeStackTrackingDataUpdated += (_data, _bDiscard) => updatedData = _data;

            statTracker.StartTracking();
            statTracker.ModifyStat(statSO, 3);
            statTracker.StopTracking(true);
            statTracker.FinishTrackingProcess(false);

            Assert.Same(statTracker.LifeTimeStats, updatedData);
            Assert.Equal(3, statTracker.LifeTimeStats.iGetStatValue(statSO));
            // Read from SaveLoadManager's memory under "StatTrackingData", so finishing without
            // discarding is expected to store the lifetime data there.
            Assert.Equal(3, SaveLoadManager.Instance.LoadProgressionDataWithKey<StatTrackingData>("StatTrackingData", null).iGetStatValue(statSO));

            statTracker.StartTracking();
            statTracker.ModifyStat(statSO, 10);
            statTracker.StopTracking(false);
            // true drops the run: lifetime stays at 3, not 13, and the runtime data is cleared.
            statTracker.FinishTrackingProcess(true);

            Assert.Null(statTracker.RuntimeStats);
            Assert.Equal(3, statTracker.LifeTimeStats.iGetStatValue(statSO));
        }

        [Fact]
        public void StatsOutsideARun_ChangeLifetimeStats()
        {
            GameplayStat_SO statSO = CreateStat();
            StatTracker statTracker = LoadScene();

            statTracker.ModifyStat(statSO, 4);

            Assert.Equal(4, statTracker.LifeTimeStats.iGetStatValue(statSO));
        }

        [Fact]
        public void SavingTheGame_AddsPlaytimeSinceLastSaveAndRoundTrips()
        {
            GameplayStat_SO statSO = CreateStat(GameplayStat_SO.AddBehavior.ReplaceIfLower);
            StatTracker statTracker = LoadScene();
            statTracker.ModifyStat(statSO, 3);
            statTracker.LifeTimeStats.m_hashUniqueArtifactsFound.Add("Artifact_Sword");
            statTracker.LifeTimeStats.m_hashUniqueDefeatSpells.Add("Spell_Fire");
            // Each save is expected to add only the time since the previous one. Saves at about 20
            // ms and 40 ms add 20 + 20 = 40, within the clock's elapsed time. Adding the full
            // elapsed time at each save would give 20 + 40 = 60, above the bound.
            Thread.Sleep(20);
            SaveLoadManager.Instance.SaveProgressionToStorage();
            Thread.Sleep(20);
            SaveLoadManager.Instance.SaveProgressionToStorage();
            double dPlaytime = statTracker.LifeTimeStats.dGetStatValue(m_totalPlaytimeStatSO);
            Assert.InRange(dPlaytime, 0.04, GameTimeTracker.IngameTimeClock.Elapsed.TotalSeconds);
            UnloadScene();

            StatTrackingData loadedData = LoadScene().LifeTimeStats;

            Assert.Equal(3, loadedData.iGetStatValue(statSO));
            // The double is expected back exactly after the JSON round trip.
            Assert.Equal(dPlaytime, loadedData.dGetStatValue(m_totalPlaytimeStatSO));
            // One element per set, so comparing a set with an array does not depend on order.
            Assert.Equal(new[] { "Artifact_Sword" }, loadedData.m_hashUniqueArtifactsFound);
            Assert.Equal(new[] { "Spell_Fire" }, loadedData.m_hashUniqueDefeatSpells);
        }

        [Fact]
        public void GameClocks_StartOnAwakeAndClearOnDestroy()
        {
            LoadScene(false);

            // A short sleep so the running clock shows time; the dungeon clock is expected to
            // exist but not be started.
            Thread.Sleep(1);
            Assert.True(GameTimeTracker.IngameTimeClock.Elapsed > TimeSpan.Zero);
            Assert.Equal(TimeSpan.Zero, GameTimeTracker.DungeonClock.Elapsed);

            UnloadScene();
            Assert.Null(GameTimeTracker.IngameTimeClock);
            Assert.Null(GameTimeTracker.DungeonClock);
        }

        [Fact]
        public void MedalTiers_HighestTierReached()
        {
            GameplayStat_SO statSO = CreateStat();
            MedalBase_SO medalSO = CreateMedal<MedalBase_SO>(("m_checkStatSO", statSO));
            StatTrackingData data = new();

            // Tiers unlock at 1 to 4, so a value of 0 reaches none, and exactly 3 reaches tier
            // three.
            Assert.Null(medalSO.GetMedalTier(data));
            data.ModifyStat(statSO, 3);
            Assert.Same(medalSO.MedalTierThree, medalSO.GetMedalTier(data));
            // Add behaviour, so 3 + 5 = 8, which is past the top unlock amount of 4.
            data.ModifyStat(statSO, 5);
            Assert.Same(medalSO.MedalTierFour, medalSO.GetMedalTier(data));
        }

        [Fact]
        public void EarnedMedals_CountSortAndScore()
        {
            MedalBase_SO medalSO = CreateMedal<MedalBase_SO>();
            // "Tier3" is the entry CreateMedal gave tier three; without it, the Localization stub
            // returns a "No translation found" text.
            LocalizationSettings.SelectedLocaleStrings[("Medals", "Tier3")] = "Gold";
            StatTracker statTracker = LoadScene();

            statTracker.StartTracking();
            statTracker.RuntimeStats.AddEarnedMedalTier(medalSO.MedalTierOne);
            statTracker.RuntimeStats.AddEarnedMedalTier(medalSO.MedalTierThree);
            statTracker.RuntimeStats.SortEarnedMedalList();
            Assert.Same(medalSO.MedalTierThree, statTracker.RuntimeStats.liEarnedMedalTiers[0]);
            statTracker.StopTracking(true);
            statTracker.FinishTrackingProcess(false);

            // Finishing is expected to count each earned tier into its own lifetime stat.
            Assert.Equal(1, statTracker.LifeTimeStats.iGetStatValue(medalSO.MedalTierThree.TierEarnedAmountStatSO));
            // 10 + 50 is the total expected for the two tiers earned.
            Assert.Equal(10 + 50, medalSO.iGetEarnedPursuitPointsForMedal());
            Assert.Equal("Gold", medalSO.MedalTierThree.strGetName());
        }

        [Fact]
        public void StatGroups_HighestLifetimeStat()
        {
            GameplayStat_SO lowSO = CreateStat(), highSO = CreateStat(), zeroSO = CreateStat();
            // Array order is low, zero, high, which decides ties below.
            GameplayStatGroup_SO groupSO = UnityHost.Create<GameplayStatGroup_SO>(("m_arGameplayStats", new[] { lowSO, zeroSO, highSO }));
            StatTracker statTracker = LoadScene();

            // All stats are still 0: the default call is expected to find none, while false lets a
            // zero count, and the first in the array wins.
            Assert.Null(groupSO.GetHighestStat());
            Assert.Same(lowSO, groupSO.GetHighestStat(false));
            statTracker.ModifyStat(lowSO, 2);
            statTracker.ModifyStat(highSO, 9);
            Assert.Same(highSO, groupSO.GetHighestStat());
        }

        [Fact]
        public void CopiesAndTeardown()
        {
            GameplayStat_SO statSO = CreateStat();
            StatTracker statTracker = LoadScene();
            statTracker.ModifyStat(statSO, 1);
            // The copy is expected to be independent: it keeps 1 after the lifetime stat reaches
            // 2.
            StatTrackingData copyData = new(statTracker.LifeTimeStats);
            statTracker.ModifyStat(statSO, 1);
            Assert.Equal(1, copyData.iGetStatValue(statSO));
            Assert.Empty(copyData.liEarnedMedalTiers);
            copyData.Dispose();
            Assert.Null(copyData.m_hashUniqueArtifactsFound);

            List<string> liEvents = new();
            statTracker.OnLifetimeStackTrackingDataUpdated += (_data, _bDiscard) => liEvents.Add($"updated {_data.iGetStatValue(statSO)}");
            statTracker.OnLifetimeStatsDisposed += () => liEvents.Add("disposed");
            // Expected to raise the updated event with data holding 2, the lifetime value by now.
            statTracker.CheatInvokeRuntimeDataUpdatedEvent();
            statTracker.DisposeLifetimeStats();
            Assert.Equal(new[] { "updated 2", "disposed" }, liEvents);
            Assert.Null(statTracker.LifeTimeStats);

            // Destroying the tracker clears Instance; the save afterwards is expected to run with
            // no tracker and no lifetime data.
            UnityHost.Destroy(statTracker);
            Assert.Null(StatTracker.Instance);
            SaveLoadManager.Instance.SaveProgressionToStorage();
        }
    }
}
