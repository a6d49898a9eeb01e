/*
 * LocalizedString that only passes its table and entry names to the base constructor.
 */
using System;
using UnityEngine.Localization;

namespace ELLEDEX.Loca
{
    [Serializable]
    public class CustomLocalizedString : LocalizedString
    {
        public CustomLocalizedString(string _strTable, string _strEntry) : base(_strTable, _strEntry)
        {
        }
    }
}
