/*
 * Holds a version number and two CRC values for an asset bundle, and converts them to and from
 * JSON with MiniJSON. FromJson deserializes the text and passes the resulting dictionary to
 * FromDictionary.
 */
using System.Collections.Generic;
using MiniJSON;

public class AssetBundleProperties
{
    public int version = 0;
    public long fileCrc = 0;
    public uint bundleCrc = 0;

    public AssetBundleProperties()
    {
        this.version = 0;
        this.fileCrc = 0;
        this.bundleCrc = 0;
    }
    
    public string ToJson()
    {
        var deserialized = new Dictionary<string, object>();
        deserialized["version"] = this.version;
        deserialized["fileCrc"] = this.fileCrc;
        deserialized["bundleCrc"] = this.bundleCrc;
        return Json.Serialize(deserialized);
    }
    
    public static AssetBundleProperties FromJson(string json)
    {
        // The as-cast gives null when the JSON top level is not an object, and FromDictionary then
        // returns all-zero properties.
        Dictionary<string, object> dictionariedData = Json.Deserialize(json) as Dictionary<string, object>;
        return AssetBundleProperties.FromDictionary(dictionariedData); 
    }

    public static AssetBundleProperties FromDictionary(Dictionary<string, object> dictionariedData)
    {
        AssetBundleProperties properties = new AssetBundleProperties();
        if(dictionariedData != null)
        {
            properties.version = (int) DictionaryUtils.GetLong(dictionariedData, "version");
            properties.fileCrc = DictionaryUtils.GetLong(dictionariedData, "fileCrc"); 
            // bundleCrc is written as a uint and read back through GetLong, so CRCs above int
            // range still survive the round trip.
            properties.bundleCrc = (uint) DictionaryUtils.GetLong(dictionariedData, "bundleCrc"); 
        }
        return properties;
    }
}
