/*
 * xUnit builds one instance per test, so each test gets its own temp save folder, label and error
 * log. The constructor points the environment and Console.Error at them, LoadScene and UnloadScene
 * send Awake and OnDestroy, and Dispose unloads and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ELLEDEX.SaveLoad;
using LB_Utility.Singletons;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;
using Xunit;

// The code keeps static singletons and events: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELLEDEX.StatTrackingSystem.Tests
{
    // Plays Unity's part for each test: a save folder and a stat label of its own, the scene loaded as the program joins it.
    public abstract class SceneTest : IDisposable
    {
        protected readonly StringWriter m_errorLog = new();
        protected GameplayStat_SO m_totalPlaytimeStatSO;
        protected GameProgressionLoader m_gameProgressionLoader;

        /// <summary>
        /// Fresh for each test, as the Addressables catalog is static and keeps earlier tests'
        /// stats under their labels.
        /// </summary>
        private readonly string m_strLabel = Guid.NewGuid().ToString();
        /// <summary>
        /// A new empty folder, so lifetime stats start with no save file.
        /// </summary>
        private readonly string m_strSaveFolder = Directory.CreateTempSubdirectory().FullName;
        private readonly List<MonoBehaviour> m_liScene = new();

        protected SceneTest()
        {
            // Process-wide, so this relies on tests running one at a time.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_strSaveFolder);
            Console.SetError(m_errorLog);
        }

        /// <summary>
        /// _bRegister: false gives a stat the tracker's label load will not find.
        /// </summary>
        protected GameplayStat_SO CreateStat(GameplayStat_SO.AddBehavior _eAddBehavior = GameplayStat_SO.AddBehavior.Add, bool _bRegister = true)
        {
            GameplayStat_SO statSO = UnityHost.Create<GameplayStat_SO>(("m_strGUID", Guid.NewGuid().ToString()), ("m_eAddBehavior", _eAddBehavior));
            if (_bRegister)
            {
                UnityHost.RegisterAddressable(m_strLabel, statSO);
            }
            return statSO;
        }

        // Tier N unlocks at N, counts into a stat of its own and is named "TierN" in the "Medals" table.
        protected T CreateMedal<T>(params (string, object)[] _arFields) where T : MedalBase_SO, new()
        {
            T medalSO = UnityHost.Create<T>(_arFields);
            MedalTierData[] arTiers = { medalSO.MedalTierOne, medalSO.MedalTierTwo, medalSO.MedalTierThree, medalSO.MedalTierFour };
            for (int i = 0; i < arTiers.Length; i++)
            {
                // Each tier's earned-count stat is registered, so the tracker loads it like any
                // other.
                UnityHost.SetFields(arTiers[i], ("m_iUnlockAmount", i + 1), ("m_tierEarnedAmountStatSO", CreateStat()),
                                    ("m_localizedName", new LocalizedString("Medals", $"Tier{i + 1}")));
            }
            return medalSO;
        }

        // As the scene loads: SaveLoadManager, StatTracker behind an OrderedInitializer, GameProgressionLoader, GameTimeTracker.
        protected StatTracker LoadScene(bool _bEnterIngame = true)
        {
            // Keeps a playtime stat that a test set beforehand; otherwise a registered one is
            // made.
            m_totalPlaytimeStatSO ??= CreateStat();
            StatTracker statTracker = UnityHost.Create<StatTracker>(("m_statAssetLabel", new AssetLabelReference { labelString = m_strLabel }),
                                                                    ("m_totalPlaytimeStatSO", m_totalPlaytimeStatSO));
            m_gameProgressionLoader = new GameProgressionLoader();
            m_liScene.AddRange(new MonoBehaviour[]
            {
                new SaveLoadManager(), UnityHost.Create<OrderedInitializer>(("m_arOrderedInitializables", new MonoBehaviour[] { statTracker })),
                m_gameProgressionLoader, new GameTimeTracker(),
            });
            // Awakes in list order, so SaveLoadManager.Instance exists when the OrderedInitializer
            // awakes the tracker.
            m_liScene.ForEach(UnityHost.Awake);
            // Added only after awaking, so it gets OnDestroy but no second Awake; it is destroyed
            // last.
            m_liScene.Add(statTracker);

            // false leaves EnterIngame to the test, e.g. so it can subscribe to the loaded event
            // first.
            if (_bEnterIngame)
            {
                m_gameProgressionLoader.EnterIngame();
            }
            return statTracker;
        }

        protected void UnloadScene()
        {
            m_liScene.ForEach(UnityHost.Destroy);
            // Cleared so a later LoadScene or Dispose does not destroy these again.
            m_liScene.Clear();
        }

        public void Dispose()
        {
            UnloadScene();
            Directory.Delete(m_strSaveFolder, true);
        }
    }
}
