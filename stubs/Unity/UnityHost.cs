// Stand-in for the part the Unity host plays: it sets serialized fields (as loading a scene or asset does),
// sends Awake and OnDestroy to behaviours and registers assets under an Addressables label.
using System.Reflection;
using UnityEngine.AddressableAssets;

namespace UnityEngine
{
    public static class UnityHost
    {
        public static T Create<T>(params (string strField, object value)[] _arFields) where T : new()
        {
            return SetFields(new T(), _arFields);
        }

        public static T SetFields<T>(T _target, params (string strField, object value)[] _arFields)
        {
            foreach ((string strField, object value) in _arFields)
            {
                FieldInfo field = null;
                for (System.Type type = _target.GetType(); field == null && type != null; type = type.BaseType)
                {
                    field = type.GetField(strField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }

                if (field == null)
                {
                    throw new System.MissingFieldException(_target.GetType().Name, strField);
                }

                field.SetValue(_target, value);
            }

            return _target;
        }

        public static void Awake(MonoBehaviour _behaviour)
        {
            Send(_behaviour, "Awake");
        }

        /// <summary>
        /// Only calls OnDestroy; Unity's Object.Destroy also destroys the object.
        /// </summary>
        public static void Destroy(MonoBehaviour _behaviour)
        {
            Send(_behaviour, "OnDestroy");
        }

        public static void RegisterAddressable(string _strLabel, Object _asset)
        {
            Addressables.RegisterAsset(_strLabel, _asset);
        }

        private static void Send(MonoBehaviour _behaviour, string _strMessage)
        {
            _behaviour.GetType().GetMethod(_strMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(_behaviour, null);
        }
    }
}
