/*
 * Holds all progression in one in-memory JObject: objects are serialized into it or read back by
 * key, and only the two storage calls touch Progression.json, either replacing that whole object
 * or writing it out. A resolver picks fields the way Unity serializes them. The save raises
 * OnBeforeSaveProgressionToStorage before writing, so data its handlers store with
 * SaveProgressionData is in the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace ELLEDEX.SaveLoad
{
    public class SaveLoadManager : MonoBehaviour
    {
        #region Events

        public static event Action OnBeforeSaveProgressionToStorage;

        #endregion

        #region Properties

        public static SaveLoadManager Instance
        {
            get; private set;
        }

        private static string strProgressionFilePath => Path.Combine(Application.persistentDataPath, "Progression.json");

        #endregion

        #region Data

        // Serializes as Unity does: public and [SerializeField] fields, not [NonSerialized] ones nor properties.
        private class UnityFieldsContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type _type)
            {
                List<MemberInfo> liMembers = new();
                // GetFields with DeclaredOnly skips inherited fields, and without it private
                // fields of base types are missed, so each type up to object is read in turn.
                for (Type type = _type; type != null && type != typeof(object); type = type.BaseType)
                {
                    liMembers.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                                           .Where(_field => !_field.IsDefined(typeof(NonSerializedAttribute)) && (_field.IsPublic || _field.IsDefined(typeof(SerializeField)))));
                }
                return liMembers;
            }

            protected override JsonProperty CreateProperty(MemberInfo _member, MemberSerialization _eMemberSerialization)
            {
                JsonProperty property = base.CreateProperty(_member, _eMemberSerialization);
                // Forced so that private [SerializeField] fields are both written out and filled
                // back in.
                property.Readable = property.Writable = true;
                return property;
            }
        }

        private static readonly JsonSerializer s_serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsContractResolver(),
        });

        /// <summary>
        /// Empty until LoadProgressionFromStorage runs, so earlier loads get their default value.
        /// </summary>
        private JObject m_progressionData = new();

        #endregion

        #region Event Functions

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        #endregion

        #region Interface

        public T LoadProgressionDataWithKey<T>(string _strKey, T _defaultValue)
        {
            if (!m_progressionData.TryGetValue(_strKey, out JToken token))
            {
                return _defaultValue;
            }

            // Each call builds a fresh object from the JSON, then lets it rebuild its state
            // through OnAfterCustomDeserialize.
            T data = token.ToObject<T>(s_serializer);
            (data as ICustomSerializationCallbackReceiver)?.OnAfterCustomDeserialize();
            return data;
        }

        public void SaveProgressionData(string _strKey, object _data)
        {
            (_data as ICustomSerializationCallbackReceiver)?.OnBeforeCustomSerialize();
            // A snapshot taken now that replaces any entry under the key; later changes to _data
            // reach it only through another call.
            m_progressionData[_strKey] = JToken.FromObject(_data, s_serializer);
        }

        public void SaveProgressionToStorage()
        {
            OnBeforeSaveProgressionToStorage?.Invoke();

            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(strProgressionFilePath, m_progressionData.ToString());
        }

        public void LoadProgressionFromStorage()
        {
            // With no file this gives an empty object, discarding unsaved entries in memory;
            // malformed JSON makes JObject.Parse throw.
            m_progressionData = File.Exists(strProgressionFilePath) ? JObject.Parse(File.ReadAllText(strProgressionFilePath)) : new JObject();
        }

        #endregion
    }
}
