/*
 * A singleton MonoBehaviour that owns two stat sets: lifetime stats, kept in progression data, and
 * a runtime set for the current run. During ordered initialization it registers itself, subscribes
 * to the save hook and loads all stat assets with an Addressables label into a GUID lookup, which
 * is used when saved stats are deserialized. Lifetime stats load later, when progression loading
 * raises its stat tracking event. A run goes through StartTracking, an optional PauseTracking and
 * StopTracking, then FinishTrackingProcess merges the runtime values into lifetime stats, saves
 * them and drops the runtime set. Before each progression save, the playtime elapsed since the
 * last save is added to the lifetime playtime stat.
 */
using System;
using System.Collections.Generic;
using ELLEDEX.SaveLoad;
using LB_Utility.Singletons;
using LB_Utility.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace ELLEDEX.StatTrackingSystem
{
    public class StatTracker : MonoBehaviour, IOrderedInitializable
    {
        #region Events

        /// <summary>
        /// Passes the affected stat set and whether listeners should treat it as discarded. Only
        /// StopTracking forwards a flag that can be true.
        /// </summary>
        public delegate void StatTrackingEvent(StatTrackingData _runtimeStats, bool _bDiscardStats);
        public event StatTrackingEvent OnStatTrackingStarted;
        public event StatTrackingEvent OnStatTrackingPaused;
        public event StatTrackingEvent OnStatTrackingStopped;
        public event StatTrackingEvent OnLifetimeStackTrackingDataUpdated;
        public event Action<StatTrackingData> OnLifetimeStatsLoaded;
        public event Action OnLifetimeStatsDisposed;

        #endregion
        
        #region Enums

        /// <summary>
        /// None before a run and after FinishTrackingProcess. Stopped blocks further pauses and
        /// stops, but StartTracking can begin again from any state except Tracking.
        /// </summary>
        private enum State
        {
            None,
            Tracking,
            Paused,
            Stopped,
        }

        #endregion
        
        #region Properties

        public static StatTracker Instance
        {
            get; private set;
        }
        public StatTrackingData LifeTimeStats => m_lifeTimeStats;
        public StatTrackingData RuntimeStats => m_runtimeStats;

        #endregion
        
        #region Inspector Fields

        [SerializeField]
        private AssetLabelReference m_statAssetLabel = null;

        [SerializeField]
        private GameplayStat_SO m_totalPlaytimeStatSO = null;
        
        #endregion
        
        #region Data

        private StatTrackingData m_lifeTimeStats;
        /// <summary>
        /// Non-null only between StartTracking and FinishTrackingProcess. While it is set,
        /// ModifyStat writes here instead of to the lifetime set.
        /// </summary>
        protected StatTrackingData m_runtimeStats;

        private State m_eState = State.None;        

        /// <summary>
        /// Kept so OnDestroy can release the assets held by the load.
        /// </summary>
        private AsyncOperationHandle<IList<GameplayStat_SO>> m_loadStatsHandle;
        private IList<GameplayStat_SO> m_liLoadedStats;
        private Dictionary<string, GameplayStat_SO> m_dictGameplayStats;

        /// <summary>
        /// The in-game clock's elapsed time at the last save. Playtime is added as the difference
        /// from this value.
        /// </summary>
        private TimeSpan m_lastSavedIngameTime;

        #endregion
        
        #region Event Functions

        private void OnDestroy()
        {
            Instance = null;
            OnStatTrackingStarted = null;
            OnStatTrackingPaused = null;
            OnStatTrackingStopped = null;

            SaveLoadManager.OnBeforeSaveProgressionToStorage -= OnBeforeSaveProgression;
            // Runs before its listeners are cleared, so they still receive
            // OnLifetimeStatsDisposed.
            DisposeLifetimeStats();
            OnLifetimeStatsLoaded = null;
            OnLifetimeStatsDisposed = null;

            // Valid only once LoadStatAssets has started a load.
            if (m_loadStatsHandle.IsValid())
            {
                Addressables.Release(m_loadStatsHandle);
            }
        }
        
        #endregion

        #region IOrderedInitializable Interface

        /// <summary>
        /// The finished callback is held back until the asset load completes and the GUID lookup
        /// exists.
        /// </summary>
        public void OrderedAwake(OrderedInitializer.InitializationCallback _finishedCallback)
        {
            Instance = this;
            SaveLoadManager.OnBeforeSaveProgressionToStorage += OnBeforeSaveProgression;
            
            // Load all Stat Assets
            LoadStatAssets(() =>
            {
                _finishedCallback?.Invoke();
            });

            // Lifetime stats are not loaded here. They load when GameProgressionLoader raises this
            // event.
            GameProgressionLoader.OnStartStatTrackingInitialization += LoadLifetimeStatsOnEnterIngame;
        }

        public void OrderedStart(OrderedInitializer.InitializationCallback _finishedCallback)
        {
            _finishedCallback?.Invoke();
        }
        
        #endregion
        
        #region Logic
        
        /// <summary>
        /// Loads every GameplayStat_SO that carries the configured label. The null callback means
        /// no step runs per asset.
        /// </summary>
        private void LoadStatAssets(Action _finishedCallback)
        {
            // Load all Stats for dictionary
            m_loadStatsHandle = Addressables.LoadAssetsAsync<GameplayStat_SO>(m_statAssetLabel, null);
            
            m_loadStatsHandle.Completed += _asyncOperationHandle =>
            {
                // A failure is only logged. The lookup is still built from whatever Result holds,
                // and since CreateStatDictionary accepts a null list, it can end up empty. The
                // callback still fires, so initialization continues.
                if (_asyncOperationHandle.Status == AsyncOperationStatus.Failed)
                {
                    Debug.LogError("Failed to load Gameplay Stats!", this);
                }

                m_liLoadedStats = _asyncOperationHandle.Result;

                CreateStatDictionary();

                _finishedCallback?.Invoke();
            };
        }

        /// <summary>
        /// Indexes the loaded stats by strGuid, and a repeated GUID keeps the last asset. The list
        /// is cleared afterwards because only the dictionary is used from then on.
        /// </summary>
        private void CreateStatDictionary()
        {
            m_dictGameplayStats = new Dictionary<string, GameplayStat_SO>();
            
            if (m_liLoadedStats != null)
            {
                for (int i = 0; i < m_liLoadedStats.Count; i++)
                {
                    GameplayStat_SO statSO = m_liLoadedStats[i];
                    m_dictGameplayStats[statSO.strGuid] = statSO;
                }
            }

            m_liLoadedStats?.Clear();
            m_liLoadedStats = null;
        }

        /// <summary>
        /// Drops the lifetime stats without saving them, then notifies listeners.
        /// </summary>
        public void DisposeLifetimeStats()
        {
            m_lifeTimeStats = null;
            OnLifetimeStatsDisposed?.Invoke();
        }

        /// <summary>
        /// Reads the StatTrackingData key from progression data, passing a new empty set as the
        /// fallback value, then notifies listeners.
        /// </summary>
        public void LoadLifetimeStats()
        {
            m_lifeTimeStats = SaveLoadManager.Instance.LoadProgressionDataWithKey<StatTrackingData>
            (
                "StatTrackingData",
                new StatTrackingData()
            );

            OnLifetimeStatsLoaded?.Invoke(m_lifeTimeStats);
        }

        /// <summary>
        /// Uses the same key that LoadLifetimeStats reads.
        /// </summary>
        public void SaveStatTrackingData()
        {
            SaveLoadManager.Instance.SaveProgressionData("StatTrackingData", m_lifeTimeStats);
        }

        /// <summary>
        /// A passed-in set is adopted only when no runtime set exists yet. Accepts None, Paused and
        /// Stopped, so it also resumes a pause and raises OnStatTrackingStarted again on the same
        /// set.
        /// </summary>
        public void StartTracking(StatTrackingData _runtimeStats = null)
        {
            if (m_eState == State.Tracking)
            {
                Debug.LogError($"Trying to start Stat Tracking when it's already active (State: {m_eState}). Aborting");
                return;
            }

            m_eState = State.Tracking;

            // Starting again from Paused or Stopped before FinishTrackingProcess keeps the
            // existing runtime set and its values.
            if (m_runtimeStats == null)
            {
                m_runtimeStats = _runtimeStats != null ? _runtimeStats : new StatTrackingData();
            }
            
            OnStatTrackingStarted?.Invoke(m_runtimeStats, false);
        }

        /// <summary>
        /// Does nothing when there is no runtime set. Otherwise it logs and aborts unless the state
        /// is Tracking.
        /// </summary>
        public void PauseTracking()
        {
            if (m_runtimeStats == null)
            {
                return;
            }
            
            if (m_eState != State.Tracking)
            {
                Debug.LogError($"Trying to pause Stat Tracking when it's not active (State: {m_eState}). Aborting");
                return;
            }

            m_eState = State.Paused;
            
            OnStatTrackingPaused?.Invoke(m_runtimeStats, false);
        }

        /// <summary>
        /// Routes to the runtime set during a run and to the lifetime stats otherwise. If neither
        /// set exists, this throws NullReferenceException.
        /// </summary>
        public void ModifyStat(GameplayStat_SO _statSO, int _iModifyBy)
        {
            if (m_runtimeStats != null)
            {
                m_runtimeStats.ModifyStat(_statSO, _iModifyBy);
                return;
            }
            
            m_lifeTimeStats.ModifyStat(_statSO, _iModifyBy);
        }

        /// <summary>
        /// Allowed from Tracking or Paused. The success flag is stored on the runtime set but not
        /// serialized. The data stays in place until FinishTrackingProcess.
        /// </summary>
        public void StopTracking(bool _bRunSuccessful, bool _bDiscardStats = false)
        {
            if (m_runtimeStats == null)
            {
                return;
            }
            
            if (m_eState != State.Tracking && m_eState != State.Paused)
            {
                return;
            }

            m_eState = State.Stopped;

            m_runtimeStats.m_bRunSuccessful = _bRunSuccessful;
            
            OnStatTrackingStopped?.Invoke(m_runtimeStats, _bDiscardStats);
        }

        /// <summary>
        /// Runs whatever the current state is. Unless told to discard, it merges and saves first.
        /// It then disposes the runtime set and resets the state, so the next StartTracking creates
        /// a fresh set.
        /// </summary>
        public void FinishTrackingProcess(bool _bDiscardRuntimeData)
        {
            if (!_bDiscardRuntimeData)
            {
                AddRuntimeData();
            }

            DisposeRuntimeData();

            m_eState = State.None;
        }

        /// <summary>
        /// Skipped silently if either set is missing, for example when lifetime stats are not
        /// loaded yet. In that case the run's values are gone once DisposeRuntimeData runs.
        /// </summary>
        private void AddRuntimeData()
        {
            if (m_lifeTimeStats == null || m_runtimeStats == null)
            {
                return;
            }
            
            // Merges by each stat's AddBehavior before saving, so the stored data includes this
            // run.
            m_lifeTimeStats.Add(m_runtimeStats);

            SaveStatTrackingData();
            
            OnLifetimeStackTrackingDataUpdated?.Invoke(m_lifeTimeStats, false);
        }

        private void DisposeRuntimeData()
        {
            if (m_runtimeStats == null)
            {
                return;
            }
            
            m_runtimeStats.Dispose();
            m_runtimeStats = null;
        }

        public void CheatInvokeRuntimeDataUpdatedEvent()
        {
            OnLifetimeStackTrackingDataUpdated?.Invoke(m_lifeTimeStats, false);
        }

        /// <summary>
        /// Throws if called before the stat assets finish loading, because the dictionary is still
        /// null then.
        /// </summary>
        public bool bTryGetStatSO(string _strKey, out GameplayStat_SO o_statSO)
        {
            return m_dictGameplayStats.TryGetValue(_strKey, out o_statSO);
        }

        #endregion
        
        #region Callbacks

        /// <summary>
        /// Playtime is folded into the lifetime stats first so that this save includes it.
        /// </summary>
        private void OnBeforeSaveProgression()
        {
            UpdateIngameTime();
            SaveStatTrackingData();
        }
        
        private void LoadLifetimeStatsOnEnterIngame()
        {
            LoadLifetimeStats();
        }

        /// <summary>
        /// Adds only the time since the previous save, then moves the mark forward. Saves at 100 s
        /// and 250 s of clock time add 100 and 150 seconds. Stored as a double stat in seconds.
        /// </summary>
        private void UpdateIngameTime()
        {
            var currentElapsed = GameTimeTracker.IngameTimeClock.Elapsed;
            
            var difference = currentElapsed - m_lastSavedIngameTime;

            m_lifeTimeStats.ModifyStat(m_totalPlaytimeStatSO, difference.TotalSeconds);
            
            m_lastSavedIngameTime = currentElapsed;
        }

        /// <summary>
        /// Called when the play clock is recreated, so the next difference starts from zero
        /// elapsed.
        /// </summary>
        public void ResetLastSavedIngameTime()
        {
            m_lastSavedIngameTime = default;
        }

        #endregion
        
    }
    
}
