/*
 * Holds a map from bundle name to BundleInformation, filled from scene data, resource names, JSON
 * or a fixed list, and converts it to and from JSON through MiniJSON. Scene entries use a
 * lowercased category plus skin key, and resource entries use the name given. Adding under an
 * existing key replaces that entry. IsValid checks only that the map exists and is not empty.
 */
using System.Collections.Generic;
using MiniJSON;
using Syvelix.BravaVo;

public class BundlesProperties {
    /// <summary>
    /// FakeBundlesProperties and ShallowCopy replace this dictionary rather than clearing it, so
    /// any other holder of the old dictionary keeps its entries.
    /// </summary>
    private Dictionary<string, BundleInformation> _bundles;

    public BundlesProperties() {
        _bundles = new Dictionary<string, BundleInformation>();
    }

    public Dictionary<string, BundleInformation> Bundles {
        get { return _bundles; }
    }

    /// <summary>
    /// Drops all current entries and fills a fixed set of names, each with a default
    /// BundleInformation, which makes IsValid true.
    /// </summary>
    public void FakeBundlesProperties() {
        _bundles = new Dictionary<string, BundleInformation>();
        _bundles["localizedaudio_pt-br"] = new BundleInformation();
        _bundles["localizedaudio_en-us"] = new BundleInformation();
        _bundles["localizedaudio_es-mx"] = new BundleInformation();
        _bundles["localizedaudio_fr-fr"] = new BundleInformation();
        _bundles["localizedaudio_de-de"] = new BundleInformation();
        _bundles["localizedaudio_ja-jp"] = new BundleInformation();
        _bundles["worldclassic"] = new BundleInformation();
        _bundles["playgroundclassic"] = new BundleInformation();
        _bundles["videowagonclassic"] = new BundleInformation();
        _bundles["videogroupwagonclassic"] = new BundleInformation();
        _bundles["worldsubmarine"] = new BundleInformation();
        _bundles["playgroundsubmarine"] = new BundleInformation();
        _bundles["videowagonsubmarine"] = new BundleInformation();
        _bundles["videogroupwagonsubmarine"] = new BundleInformation();
        _bundles["worldfarm"] = new BundleInformation();
        _bundles["playgroundfarm"] = new BundleInformation();
        _bundles["videowagonfarm"] = new BundleInformation();
        _bundles["videogroupwagonfarm"] = new BundleInformation();
        _bundles["worldchina"] = new BundleInformation();
        _bundles["playgroundchina"] = new BundleInformation();
        _bundles["videowagonchina"] = new BundleInformation();
        _bundles["videogroupwagonchina"] = new BundleInformation();
        _bundles["animalsgame"] = new BundleInformation();
        _bundles["coloringbookgame"] = new BundleInformation();
        _bundles["connectdotsgame"] = new BundleInformation();
        _bundles["learntodrawgame"] = new BundleInformation();
        _bundles["magicpianogame"] = new BundleInformation();
        _bundles["memorygame"] = new BundleInformation();
        _bundles["puzzlesgame"] = new BundleInformation();
        _bundles["shadowsgame"] = new BundleInformation();
        _bundles["animalsgameresource"] = new BundleInformation();
        _bundles["coloringbookgameresource"] = new BundleInformation();
        _bundles["puzzlesgameresource"] = new BundleInformation();
        _bundles["contentbr"] = new BundleInformation();
        _bundles["contentca"] = new BundleInformation();
        _bundles["contentgb"] = new BundleInformation();
        _bundles["contentus"] = new BundleInformation();
        _bundles["contentfr"] = new BundleInformation();
        _bundles["contentde"] = new BundleInformation();
        _bundles["contentau"] = new BundleInformation();
        _bundles["contentes"] = new BundleInformation();
        _bundles["contentlatam"] = new BundleInformation();
        _bundles["contentjp"] = new BundleInformation();
        _bundles["skinchangewagon"] = new BundleInformation();
        _bundles["videochest"] = new BundleInformation();
        _bundles["lullaby"] = new BundleInformation();
    }

    /// <summary>
    /// Shares the other object's dictionary instead of copying entries, so later adds through
    /// either object show up in both.
    /// </summary>
    public void ShallowCopy(BundlesProperties properties) {
        _bundles = properties.Bundles;
    }

    /// <summary>
    /// Universal scenes are keyed by their own name; every other scene by category plus type, e.g.
    /// category World and skin Farm give "worldfarm".
    /// </summary>
    public void AddSceneBundleInformation(SceneData sceneData, BundleInformation bundleInformation) {
        if (sceneData.Type == SceneData.SkinType.Universal) {
            string bundleName = sceneData.Name.ToLower();
            _bundles[bundleName] = bundleInformation;
        }
        else {
            string bundleName = (sceneData.Category.ToString() + sceneData.Type.ToString()).ToLower();
            _bundles[bundleName] = bundleInformation;
        }
    }

    /// <summary>
    /// Any name is accepted as the key, and an existing entry with that name is replaced.
    /// </summary>
    public void AddResourceBundleInformation(string name, BundleInformation bundleInformation) {
        _bundles[name] = bundleInformation;
    }

    /// <summary>
    /// Only the category plus type key is looked up, so a Universal entry stored under its scene
    /// name is not found here; returns null when absent.
    /// </summary>
    public BundleInformation GetBundleInformation(SceneData sceneData) {
        // Example: category World and skin China give "worldchina", one of the fixed names above.
        string bundleName = (sceneData.Category.ToString() + sceneData.Type.ToString()).ToLower();
        if (_bundles.ContainsKey(bundleName)) {
            return _bundles[bundleName];
        }
        
        return null;
    }
    
    /// <summary>
    /// False for a null map or for zero entries; the entries themselves are not checked.
    /// </summary>
    public bool IsValid() {
        bool valid = true;
        
        if (_bundles == null) {
            valid = false;
        } else {
            valid = _bundles.Count > 0;
        }

        return valid;
    }

    #region Marshalling
    /// <summary>
    /// Each value is stored under the same key in its BundleInformation dictionary form.
    /// </summary>
    public string ToJson() {
        Dictionary<string, System.Object> data = new Dictionary<string, System.Object>();
        foreach (string key in _bundles.Keys) {
            data[key] = _bundles[key].ToDictionary();
        }
        string json = Json.Serialize(data);
        return json;
    }
    
    /// <summary>
    /// A deserialized result that is not a dictionary becomes null through the cast, which yields
    /// an empty, invalid BundlesProperties.
    /// </summary>
    public static BundlesProperties FromJson(string json) {
        Dictionary<string, System.Object> result = Json.Deserialize(json) as Dictionary<string, System.Object>;
        return FromDictionary(result);
    }
    
    /// <summary>
    /// Each top-level key's value is read as a nested dictionary and parsed by
    /// BundleInformation.FromDictionary; null input yields an empty object.
    /// </summary>
    public static BundlesProperties FromDictionary(Dictionary<string, System.Object> dictionariedData) {
        BundlesProperties bundlesProperties = new BundlesProperties();
        if (dictionariedData != null) {
            foreach (string key in dictionariedData.Keys) {
                bundlesProperties.Bundles[key] = BundleInformation.FromDictionary(DictionaryUtils.GetDictionary(dictionariedData, key));
            }
        }
        
        return bundlesProperties;
    }
    #endregion Marshalling
}
