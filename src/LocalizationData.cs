/*
 * Asset holding a language list and key entries whose Value lists run parallel to it, so a
 * language's position selects its string in each entry. AddLanguages replaces the list and clears
 * all entries, so call it before AddEntry.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationData : ScriptableObject
{
    public List<string> _supportedLanguages;
    public List<string> SupportedLanguages
    {
        get { return _supportedLanguages; }
        set { _supportedLanguages = value; }
    }

    public List<LocalizationEntry> _data;
    public List<LocalizationEntry> Data
    {
        get { return _data; }
        set { _data = value; }
    }

    public void AddLanguages(List<string> languages)
    {
        _supportedLanguages = languages;
        _data = new List<LocalizationEntry>();
    }

    public void AddEntry(string key, List<string> content)
    {
        // An entry with a different count is logged and dropped, which keeps each stored Value
        // indexable at every language position.
        if (content.Count == _supportedLanguages.Count)
        {
            LocalizationEntry entry = new LocalizationEntry();
            entry.Key = key;
            entry.Value = content;

            _data.Add(entry);
        }
        else
        {
            Debug.LogError("Trying to add wrong entry.");
        }
    }
}
