/*
 * Serializable bool box; every holder of one instance sees each Value change.
 */
using System;
using UnityEngine;

namespace LB_Utility.Unity.ScriptableObjectVariables
{
    [Serializable]
    public class BoolReference
    {
        [SerializeField]
        private bool m_bValue;

        public bool Value
        {
            get => m_bValue;
            set => m_bValue = value;
        }
    }
}
