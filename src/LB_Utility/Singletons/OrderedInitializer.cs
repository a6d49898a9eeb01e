/*
 * Each item gets a callback that advances to the next item, so one that never calls back halts the
 * rest, start pass included, and one that calls back at once nests the next step inside its own
 * call.
 */
using System;
using UnityEngine;

namespace LB_Utility.Singletons
{
    // Awakes its initializables one after the other, each once the previous one has called back, then starts them the same way.
    public class OrderedInitializer : MonoBehaviour
    {
        public delegate void InitializationCallback();

        #region Inspector Fields

        [SerializeField]
        private MonoBehaviour[] m_arOrderedInitializables = null;

        #endregion

        #region Event Functions

        private void Awake()
        {
            // The start pass is the awake pass's finished callback, so no OrderedStart runs before
            // every OrderedAwake has called back.
            RunInOrder(0, (_initializable, _callback) => _initializable.OrderedAwake(_callback),
                       () => RunInOrder(0, (_initializable, _callback) => _initializable.OrderedStart(_callback), null));
        }

        #endregion

        #region Logic

        private void RunInOrder(int _iIndex, Action<IOrderedInitializable, InitializationCallback> _step, Action _finishedCallback)
        {
            if (_iIndex >= m_arOrderedInitializables.Length)
            {
                _finishedCallback?.Invoke();
                return;
            }

            // An entry that is not an IOrderedInitializable throws InvalidCastException here.
            _step((IOrderedInitializable)m_arOrderedInitializables[_iIndex], () => RunInOrder(_iIndex + 1, _step, _finishedCallback));
        }

        #endregion
    }
}
