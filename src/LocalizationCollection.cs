/*
 * Serializable asset that maps language strings to TextAssets; each LanguageEntry exposes its two
 * serialized fields read-only, and Data returns the serialized array itself.
 */
using UnityEngine;

public class LocalizationCollection : ScriptableObject
{
    [System.Serializable]
    public class LanguageEntry
    {
        [SerializeField] private string _language;
        public string Language { get { return _language; } }

        [SerializeField] private TextAsset _asset;
        public TextAsset Asset   { get { return _asset; } }
    }

    [SerializeField] private LanguageEntry[] _data;
    public LanguageEntry[] Data { get { return _data; } }
}
