using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Catalogue of downloadable zips keyed by lowercase zip name, e.g. "learntodrawgameresource".
/// </summary>
public class ZipProperties {
    private Dictionary<string, AssetZipProperties> _zips;

    public ZipProperties() {
        _zips = new Dictionary<string, AssetZipProperties>();
    }

    public Dictionary<string, AssetZipProperties> Zips {
        get { return _zips; }
    }

    /// <summary>
    /// Shares the other instance's dictionary rather than copying it.
    /// </summary>
    public void ShallowCopy(ZipProperties properties) {
        _zips = properties.Zips;
    }

    /// <summary>
    /// False for a null dictionary or an empty one.
    /// </summary>
    public bool IsValid() {
        return _zips != null && _zips.Count > 0;
    }

    /// <summary>
    /// If the text is not a JSON object an empty catalogue is returned.
    /// </summary>
    public static ZipProperties FromJson(string json) {
        Dictionary<string, System.Object> dictionariedData = Json.Deserialize(json) as Dictionary<string, System.Object>;
        ZipProperties zipProperties = new ZipProperties();
        if (dictionariedData != null) {
            foreach (string key in dictionariedData.Keys) {
                zipProperties.Zips[key] = AssetZipProperties.FromDictionary(DictionaryUtils.GetDictionary(dictionariedData, key));
            }
        }
        return zipProperties;
    }
}
