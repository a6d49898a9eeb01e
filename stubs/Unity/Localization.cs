// Stand-in for Unity's Localization package: the selected locale's strings, looked up by table and entry.
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        public LocalizedString(string _strTable, string _strEntry)
        {
            TableReference = _strTable;
            TableEntryReference = _strEntry;
        }

        public string TableReference { get; set; }
        public string TableEntryReference { get; set; }

        public string GetLocalizedString()
        {
            return Settings.LocalizationSettings.SelectedLocaleStrings.TryGetValue((TableReference, TableEntryReference), out string strValue)
                ? strValue
                : $"No translation found for '{TableEntryReference}' in {TableReference}";
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        // The selected locale's string tables: (table, entry) to the translated text.
        public static Dictionary<(string, string), string> SelectedLocaleStrings { get; } = new();
    }
}
