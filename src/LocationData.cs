/*
 * Serializable settings for one location: its code, language, group and an optional embedded
 * scenario asset, all read-only through properties.
 */
using UnityEngine;

[System.Serializable]
public class LocationData
{
	private const string _globalCode = "Global";
    
    public string _locationCode;
    public string LocationCode
    {
        get { return _locationCode; }
    }

    public string _locationLanguage;
    public string LocationLanguage
    {
        get { return _locationLanguage; }
    }

    public string _locationGroup;
    public string LocationGroup
    {
        get { return _locationGroup; }
    }

    public TextAsset _embeddedScenario;
    public TextAsset EmbeddedScenario
    {
        get { return _embeddedScenario; }
    }

	public string GetContentCode()
	{
		// The match is case-sensitive: a group of exactly "Global" yields "Global", and any other
		// group, including "GLOBAL", yields the location code.
		if(_locationGroup == _globalCode)
		{
			return _globalCode;
		}
		
		return _locationCode;
	}
}
