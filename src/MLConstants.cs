/*
 * Language ids whose integer values are stored under the "language" preference.
 */
using UnityEngine;

public class MLConstants
{
    public enum LanguageId
    {
        en = 0,
        es,
        jp,
    }
}
