using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Checksum and version record for a zip, read from JSON through MiniJSON; crc is the CRC-32 of
/// the zip file and version tells whether the unpacked copy is current.
/// </summary>
public class AssetZipProperties
{
    public long crc = 0;
    public int version = 0;

    public static AssetZipProperties FromJson(string json)
    {
        Dictionary<string, object> dictionariedData = Json.Deserialize(json) as Dictionary<string, object>;
        return AssetZipProperties.FromDictionary(dictionariedData);
    }

    public static AssetZipProperties FromDictionary(Dictionary<string, object> dictionariedData)
    {
        AssetZipProperties properties = new AssetZipProperties();
        if(dictionariedData != null)
        {
            properties.crc = DictionaryUtils.GetLong(dictionariedData, "crc");
            properties.version = (int) DictionaryUtils.GetLong(dictionariedData, "version");
        }
        return properties;
    }
}
