/*
 * Holds per-language strings indexed by language id, and looks them up by an explicit index or by
 * the stored "language" preference.
 */
using System;
using UnityEngine;

public class MLClasses
{
    [System.Serializable]
    public class LocalizedString
    {
        public string[] localizations;

        /// <summary>
        /// An index out of range or a blank entry logs a warning and returns an empty string.
        /// </summary>
        public string GetString(int l)
        {
            if (l<0 || l>=localizations.Length)
            {
                Debug.LogWarning("Localized string not found");
                return string.Empty;
            }

            if (Utils2.IsEmpty(localizations[l]))
            {
                Debug.LogWarning("String not localized for language "+l);
                return string.Empty;
            }

            return localizations[l];
        }

        public string GetString()
        {
            return localizations[PlayerPrefs.GetInt("language", 0)];
        }
    }
}
