/*
 * A serializable stat container used both for one run and for lifetime totals. It holds integer
 * and double values keyed by stat asset, sets of unique artifact and defeat spell strings, and a
 * list of earned medal tiers. The asset-keyed dictionaries are not serialized; instead, the custom
 * serialization callbacks copy them to and from GUID-keyed dictionaries, resolving GUIDs through
 * StatTracker's lookup. Add merges another set's stat values into this one by each stat's
 * AddBehavior, and Dispose nulls every collection.
 */
using System;   
using System.Collections.Generic;
using System.Linq;
using ELLEDEX.SaveLoad;
using UnityEngine;

namespace ELLEDEX.StatTrackingSystem
{        
    [Serializable]
    public class StatTrackingData : ICustomSerializationCallbackReceiver, IDisposable
    {
        #region Fields
        
        /// <summary>
        /// Set by StatTracker.StopTracking and never saved.
        /// </summary>
        [NonSerialized]
        public bool m_bRunSuccessful = false;

        [SerializeField]
        public HashSet<string> m_hashUniqueArtifactsFound;
        [SerializeField]
        public HashSet<string> m_hashUniqueDefeatSpells;
        
        /// <summary>
        /// The working view keyed by asset. After deserialization it is rebuilt from
        /// m_dictIntStatsWithKeys.
        /// </summary>
        [NonSerialized]
        private Dictionary<GameplayStat_SO, int> m_dictIntStats;
        [NonSerialized]
        private Dictionary<GameplayStat_SO, double> m_dictDoubleStats;
        
        /// <summary>
        /// The GUID-keyed form that is saved. It is filled in OnBeforeCustomSerialize and stays
        /// null until the first serialization or a load that includes it.
        /// </summary>
        [SerializeField]
        private Dictionary<string, int> m_dictIntStatsWithKeys = null;
        [SerializeField]
        private Dictionary<string, double> m_dictDoubleStatsWithKeys = null;
        
        #endregion
        
        #region Properties

        public List<MedalTierData> liEarnedMedalTiers
        {
            get; private set;
        }

        #endregion
        
        #region Constructor

        /// <summary>
        /// The GUID-keyed dictionaries stay null here and are created on the first serialization.
        /// </summary>
        public StatTrackingData()
        {
            m_dictIntStats = new Dictionary<GameplayStat_SO, int>();
            m_dictDoubleStats = new Dictionary<GameplayStat_SO, double>();
            m_hashUniqueArtifactsFound = new HashSet<string>();
            m_hashUniqueDefeatSpells = new();
            liEarnedMedalTiers = new();
        }

        /// <summary>
        /// Copies each collection into a new container, so adding to one instance does not change
        /// the other. The stat assets and MedalTierData entries themselves are shared. Null
        /// dictionaries stay null, but the hash sets and the medal list must be non-null, or their
        /// copy constructors throw.
        /// </summary>
        public StatTrackingData(StatTrackingData _copy)
        {
            if (_copy.m_dictIntStatsWithKeys != null)
            {
                m_dictIntStatsWithKeys = new Dictionary<string, int>(_copy.m_dictIntStatsWithKeys);
            }
            if (_copy.m_dictIntStats != null)
            {
                m_dictIntStats = new Dictionary<GameplayStat_SO, int>(_copy.m_dictIntStats);
            }
            
            if (_copy.m_dictDoubleStatsWithKeys != null)
            {
                m_dictDoubleStatsWithKeys = new Dictionary<string, double>(_copy.m_dictDoubleStatsWithKeys);
            }
            if (_copy.m_dictDoubleStats != null)
            {
                m_dictDoubleStats = new Dictionary<GameplayStat_SO, double>(_copy.m_dictDoubleStats);
            }

            m_hashUniqueArtifactsFound = new HashSet<string>(_copy.m_hashUniqueArtifactsFound);
            m_hashUniqueDefeatSpells = new HashSet<string>(_copy.m_hashUniqueDefeatSpells);
            liEarnedMedalTiers = new List<MedalTierData>(_copy.liEarnedMedalTiers);
        }

        #endregion
        
        #region Stat Logic

        /// <summary>
        /// Adds to the current value, treating a missing stat as zero; a null stat is ignored.
        /// Values can go negative, and sums past int.MaxValue wrap because C# arithmetic is
        /// unchecked by default.
        /// </summary>
        public void ModifyStat(GameplayStat_SO _statSO, int _iModifyBy)
        {
            if (_statSO == null)
            {
                return;
            }
            
            m_dictIntStats.TryGetValue(_statSO, out int iCurrentValue);

            iCurrentValue += _iModifyBy;

            m_dictIntStats[_statSO] = iCurrentValue;
        }
        
        /// <summary>
        /// Int and double values live in separate dictionaries, so one stat can have both, and each
        /// getter sees only its own.
        /// </summary>
        public void ModifyStat(GameplayStat_SO _statSO, double _dModifyBy)
        {
            if (_statSO == null)
            {
                return;
            }
            
            m_dictDoubleStats.TryGetValue(_statSO, out double dCurrentValue);

            dCurrentValue += _dModifyBy;

            m_dictDoubleStats[_statSO] = dCurrentValue;
        }

        /// <summary>
        /// Returns zero both for a null stat and for a stat that was never modified, so callers
        /// cannot tell the two apart.
        /// </summary>
        public int iGetStatValue(GameplayStat_SO _statSO)
        {
            if (_statSO == null)
            {
                return 0;
            }
            
            m_dictIntStats.TryGetValue(_statSO, out int iCurrentValue);

            return iCurrentValue;
        }
        
        public double dGetStatValue(GameplayStat_SO _statSO)
        {
            if (_statSO == null)
            {
                return 0;
            }
            
            m_dictDoubleStats.TryGetValue(_statSO, out double dCurrentValue);

            return dCurrentValue;
        }

        #endregion
        
        #region Earned Medal Logic

        /// <summary>
        /// Also counts the award in the tier's earned amount stat, which MedalBase_SO reads to
        /// total pursuit points. A null counter stat only skips the count.
        /// </summary>
        public void AddEarnedMedalTier(MedalTierData _earnedMedalTier)
        {
            liEarnedMedalTiers.Add(_earnedMedalTier);
            ModifyStat(_earnedMedalTier.TierEarnedAmountStatSO, 1);
        }

        /// <summary>
        /// Replaces the list with a new one ordered from Tier4 down. OrderByDescending is stable,
        /// so equal tiers keep their insertion order.
        /// </summary>
        public void SortEarnedMedalList()
        {
            liEarnedMedalTiers = liEarnedMedalTiers.OrderByDescending(x => x.eMedalTier).ToList();
        }
        
        #endregion
        
        #region ICustomSerializationCallbackReceiver Interface

        /// <summary>
        /// Needs StatTracker's stat lookup to be built already. Entries whose GUID matches no
        /// loaded asset are left out of the asset-keyed dictionaries.
        /// </summary>
        public void OnAfterCustomDeserialize()
        {
            m_dictIntStats = new Dictionary<GameplayStat_SO, int>();
            DeserializeStatDictionaryFromKeys(m_dictIntStatsWithKeys, m_dictIntStats);

            m_dictDoubleStats = new Dictionary<GameplayStat_SO, double>();
            DeserializeStatDictionaryFromKeys(m_dictDoubleStatsWithKeys, m_dictDoubleStats);
        }

        private void DeserializeStatDictionaryFromKeys<TValue>(Dictionary<string, TValue> _deserializeFrom, 
                                                               Dictionary<GameplayStat_SO, TValue> _deserializeTo)
        {
            void LoadStatIntoDictionary(GameplayStat_SO _statSO, 
                                        Dictionary<GameplayStat_SO, TValue> _dictDeserializeTo, 
                                        TValue _value)
            {
                if (_statSO == null)
                {
                    return;
                }

                _dictDeserializeTo[_statSO] = _value;
            }
            
            // Convert each entry from Dictionary<string, TValue> to Dictionary<GameplayStat_SO, TValue> 
            if (_deserializeFrom != null)
            {
                // An exception, such as a null StatTracker.Instance, is logged and stops the
                // remaining entries from converting. Entries already added stay.
                try
                {
                    foreach (var kvp in _deserializeFrom)
                    {
                        // try find SO with id
                        StatTracker.Instance.bTryGetStatSO(kvp.Key, out GameplayStat_SO statSo);
                        
                        // set key value pair
                        LoadStatIntoDictionary(statSo, _deserializeTo, kvp.Value);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

            }
        }

        /// <summary>
        /// Writes into the existing GUID dictionaries without clearing them. Entries kept from
        /// loaded data, including GUIDs that matched no asset, are written back unchanged.
        /// </summary>
        public void OnBeforeCustomSerialize()
        {
            // first init for serialization
            if (m_dictIntStatsWithKeys == null)
            {
                m_dictIntStatsWithKeys = new();
            }
            SerializeStatDictionaryToKeys(m_dictIntStats, m_dictIntStatsWithKeys);

            if(m_dictDoubleStatsWithKeys == null) 
            {
                m_dictDoubleStatsWithKeys = new();
            }
            SerializeStatDictionaryToKeys(m_dictDoubleStats, m_dictDoubleStatsWithKeys);
        }

        private void SerializeStatDictionaryToKeys<TValue>(Dictionary<GameplayStat_SO, TValue> _serializeFrom, 
                                                           Dictionary<string, TValue> _serializeTo)
        {
            if(_serializeFrom != null) 
            {
                foreach(var kvp in _serializeFrom) 
                {
                    // A stat whose strGuid is null throws ArgumentNullException here as a
                    // dictionary key.
                    _serializeTo[kvp.Key.strGuid] = kvp.Value;
                }
            }
        }

        #endregion
        
        #region Interface / Logic

        /// <summary>
        /// Only the two stat dictionaries are merged. The artifact and spell sets and the medal
        /// list of _add are not merged.
        /// </summary>
        public void Add(StatTrackingData _add)
        {
            // INT
            foreach ((GameplayStat_SO _statSO, int _iValue) in _add.m_dictIntStats)
            {
                m_dictIntStats.TryGetValue(_statSO, out int iCurrentValue);

                switch (_statSO.eAddBehavior)
                {
                    case GameplayStat_SO.AddBehavior.Add:
                        iCurrentValue += _iValue;
                        break;

                    // Zero counts as empty, so a current value of 0 takes the incoming value. A
                    // current 90 becomes 75 with an incoming 75 and stays 90 with an incoming 120.
                    // An incoming 0 also replaces a non-zero value, since it is lower.
                    case GameplayStat_SO.AddBehavior.ReplaceIfLower:
                        if (iCurrentValue == 0 || _iValue < iCurrentValue)
                        {
                            iCurrentValue = _iValue;
                        }
                        break;
                }

                m_dictIntStats[_statSO] = iCurrentValue;
            }
            
            // DOUBLE
            foreach ((GameplayStat_SO _statSO, double _dValue) in _add.m_dictDoubleStats)
            {
                m_dictDoubleStats.TryGetValue(_statSO, out double dCurrentValue);

                switch (_statSO.eAddBehavior)
                {
                    case GameplayStat_SO.AddBehavior.Add:
                        dCurrentValue += _dValue;
                        break;

                    case GameplayStat_SO.AddBehavior.ReplaceIfLower:
                        if (dCurrentValue == 0 || _dValue < dCurrentValue)
                        {
                            dCurrentValue = _dValue;
                        }
                        break;
                }

                m_dictDoubleStats[_statSO] = dCurrentValue;
            }
        }

        /// <summary>
        /// Nulls every collection, so later stat calls on this instance throw. StatTracker calls
        /// this after it merges a run.
        /// </summary>
        public void Dispose()
        {
            m_dictIntStats = null;
            m_dictIntStatsWithKeys = null;
            m_dictDoubleStats = null;
            m_dictDoubleStatsWithKeys = null;
            m_hashUniqueDefeatSpells = null;
            m_hashUniqueArtifactsFound = null;
            liEarnedMedalTiers = null;
        }

        #endregion
        
    }
}
