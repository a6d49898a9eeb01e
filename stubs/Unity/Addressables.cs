// Stand-in for Unity's Addressables package: assets registered under a label (the build's catalog) load at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetLabelReference
    {
        public string labelString { get; set; }
    }

    public static class Addressables
    {
        private static readonly Dictionary<string, List<object>> s_dictCatalog = new();

        internal static void RegisterAsset(string _strLabel, Object _asset)
        {
            if (!s_dictCatalog.TryGetValue(_strLabel, out List<object> liAssets))
            {
                s_dictCatalog[_strLabel] = liAssets = new List<object>();
            }

            liAssets.Add(_asset);
        }

        /// <summary>
        /// Unity's Addressables loads asynchronously from its catalog; this stub finishes before
        /// returning, using only assets registered in memory.
        /// </summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object _key, Action<TObject> _callback)
        {
            string strLabel = _key is AssetLabelReference labelReference ? labelReference.labelString : _key?.ToString();
            s_dictCatalog.TryGetValue(strLabel ?? string.Empty, out List<object> liAssets);
            List<TObject> liResult = liAssets?.OfType<TObject>().ToList();

            if (liResult == null || liResult.Count == 0)
            {
                return new AsyncOperationHandle<IList<TObject>>(null, AsyncOperationStatus.Failed);
            }

            liResult.ForEach(_asset => _callback?.Invoke(_asset));
            return new AsyncOperationHandle<IList<TObject>>(liResult, AsyncOperationStatus.Succeeded);
        }

        /// <summary>
        /// Only marks the handle invalid; Unity's Release also lowers the loaded assets' reference
        /// count.
        /// </summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> _handle)
        {
            _handle.Invalidate();
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed,
    }

    public struct AsyncOperationHandle<TObject>
    {
        private sealed class Operation
        {
            public TObject m_result;
            public AsyncOperationStatus m_eStatus;
            public bool m_bValid = true;
        }

        private readonly Operation m_operation;

        internal AsyncOperationHandle(TObject _result, AsyncOperationStatus _eStatus)
        {
            m_operation = new Operation { m_result = _result, m_eStatus = _eStatus };
        }

        public AsyncOperationStatus Status => m_operation.m_eStatus;
        public TObject Result => m_operation.m_result;

        // Every load is done when its handle is handed out, so a callback runs as soon as it is added.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value?.Invoke(this);
            remove { }
        }

        public bool IsValid()
        {
            return m_operation != null && m_operation.m_bValid;
        }

        internal void Invalidate()
        {
            m_operation.m_bValid = false;
        }
    }
}
