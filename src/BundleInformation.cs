/*
 * BundleInformation carries one bundle file's path, size and two CRCs, and round-trips them
 * through a string-keyed dictionary. The serializable config classes and the BundlesList
 * ScriptableObject hold scene bundles, their resource bundle and a version code as Unity asset
 * data.
 */
using System.Collections.Generic;
using UnityEngine;

public class BundleInformation
{
    public string path;
    public long fileSize;
    public long fileCrc;
    public uint bundleCrc;
    
    public BundleInformation()
    {
        // Path defaults to an empty string rather than null because BundleDownloader concatenates
        // it into its PlayerPrefs key.
        path = string.Empty;
        fileSize = 0;
        fileCrc = 0;
        bundleCrc = 0;
    }

    public BundleInformation(string path, long fileSize, long fileCrc, uint bundleCrc)
    {
        this.path = path;
        this.fileSize = fileSize;
        this.fileCrc = fileCrc;
        this.bundleCrc = bundleCrc;
    }

    /// <summary>
    /// Keys match the names FromDictionary reads, so ToDictionary followed by FromDictionary gives
    /// back the same values.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();

        dictionary["path"] = path;
        dictionary["fileSize"] = fileSize;
        dictionary["fileCrc"] = fileCrc;
        dictionary["bundleCrc"] = bundleCrc;

        return dictionary;
    }

    public static BundleInformation FromDictionary(Dictionary<string, object> dictionariedData)
    {
        BundleInformation bundleInformation = new BundleInformation();
        // A null dictionary yields a default instance with an empty path and zero sizes and CRCs.
        if(dictionariedData != null)
        {
            bundleInformation.path = DictionaryUtils.GetString(dictionariedData, "path");
            bundleInformation.fileSize = DictionaryUtils.GetLong(dictionariedData, "fileSize"); 
            bundleInformation.fileCrc = DictionaryUtils.GetLong(dictionariedData, "fileCrc");
            // The CRC comes back as a long and is narrowed to uint.
            bundleInformation.bundleCrc = (uint) DictionaryUtils.GetLong(dictionariedData, "bundleCrc");
        }
        return bundleInformation;
    }

}

[System.Serializable]
public class SceneBundleConfig
{
    /// <summary>
    /// Public underscore fields let Unity serialize them, while the properties give read-only
    /// access in code.
    /// </summary>
    public string _name;
    public string _sceneName;
    public ResourceBundleConfig _resourceBundle;
    
    public string Name { get { return _name; } }
    public string SceneName { get { return _sceneName; } }
    public ResourceBundleConfig ResourceBundle { get { return _resourceBundle; } }
}

[System.Serializable]
public class ResourceBundleConfig
{
    public string _name;
    
    public string Name { get { return _name; } }
}

/// <summary>
/// Asset listing the scene bundle configs together with a single version code.
/// </summary>
public class BundlesList : ScriptableObject
{
    public SceneBundleConfig[] _bundles;
    public int _versionCode;

    public SceneBundleConfig[] Bundles    
    {
        get { return _bundles; }
    }

    public int VersionCode
    {
        get { return _versionCode; }
    }
}
