/*
 * Chooses the content location and serves localized strings in that location's language. Awake
 * indexes the supported locations by code, picks one from the device language and builds the
 * string map. The ResolveContentLocation coroutine then settles the location from a stored country
 * code or from KiwiManager's country event, preloads fonts, reports the location to analytics and
 * rebuilds the map. KiwiManager polls ContentLocationResolved before it checks subscriptions, and
 * failed lookups fall back to the "GLOBAL" location.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleNia.Data;

public class LocationProvider : MonoBehaviour
{
    public SupportedLocations _supportedLocations;

    private LocationData _currentContentLocation;
    public LocationData CurrentContentLocation
    {
        get { return _currentContentLocation; }
    }

    /// <summary>
    /// Filled in Awake and keyed by each location's LocationCode; a later location with the same
    /// code replaces an earlier one.
    /// </summary>
    private Dictionary<string, LocationData> _locations = new Dictionary<string, LocationData>();

    public LocalizationData _localizationData;
    /// <summary>
    /// Key-to-text map for the active language, filled by BuildLocalizationMap and ChangeLanguage;
    /// it is empty until Awake runs, so earlier GetString calls find nothing.
    /// </summary>
    private Dictionary<string, string> _localizationMap = new Dictionary<string, string>();

    public const string InternetNotFoundKey = "InternetNotFoundKey";
    public const string ServerErrorKey = "ServerErrorKey";
    public const string CorruptedFileErrorKey = "CorruptedFileErrorKey";
    public const string GenericDownloadErrorKey = "GenericDownloadErrorKey";

    //not translated location keyword
    public LocationData DefaultLocation
    {
        // Throws KeyNotFoundException when no supported location has the code "GLOBAL".
        get { return _locations["GLOBAL"]; }
    }

    const string ConnectionErrorCode = "ConnectionError";

    /// <summary>
    /// Set true only after a country code has been applied or read back from PlayerPrefs; the error
    /// path of ResolveContentLocation leaves it false.
    /// </summary>
    private bool _contentLocationResolved = false;
    public bool ContentLocationResolved
    {
        get { return _contentLocationResolved; }
    }

    const string CountryCodeKey = "CountryCodeKey";

    public UIFont[] _fonts;
    public FontCharacters _charactersToPreload;

    public string LocationCode
    {
        get { return _currentContentLocation.LocationCode; }
    }

    private static LocationProvider _instance;
    public static LocationProvider Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (LocationProvider)FindObjectOfType(typeof(LocationProvider));
                if (_instance == null)
                {
                    Debug.LogWarning("LocationProvider: Something is realy wrong here!");
                }
            }
            
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;

        // Must run before the language switch, which indexes this dictionary; a missing code such
        // as "MX" makes that indexer throw KeyNotFoundException.
        foreach (LocationData location in _supportedLocations.Locations)
        {
            _locations[location.LocationCode] = location;
        }

        // Only use platform language on the first time game start
        if (_currentContentLocation == null)
        {
            // Maps the device language to a location code; for example, Spanish maps to "MX" and
            // all three Chinese variants map to "CN", while languages without a case use "GLOBAL".
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Portuguese:
                    {
                        _currentContentLocation = _locations["BR"];
                        break;
                    }
                case SystemLanguage.English:
                    {
                        _currentContentLocation = _locations["US"];
                        break;
                    }
                case SystemLanguage.Spanish:
                    {
                        _currentContentLocation = _locations["MX"];
                        break;
                    }
                case SystemLanguage.French:
                    {
                        _currentContentLocation = _locations["FR"];
                        break;
                    }
                case SystemLanguage.German:
                    {
                        _currentContentLocation = _locations["DE"];
                        break;
                    }
                case SystemLanguage.Japanese:
                    {
                        _currentContentLocation = _locations["JP"];
                        break;
                    }
                case SystemLanguage.Chinese:
                    {
                        _currentContentLocation = _locations["CN"];
                        break;
                    }
                case SystemLanguage.ChineseSimplified:
                    {
                        _currentContentLocation = _locations["CN"];
                        break;
                    }
                case SystemLanguage.ChineseTraditional:
                    {
                        _currentContentLocation = _locations["CN"];
                        break;
                    }
                case SystemLanguage.Dutch:
                    {
                        _currentContentLocation = _locations["NL"];
                        break;
                    }
                case SystemLanguage.Thai:
                    {
                        _currentContentLocation = _locations["TH"];
                        break;
                    }
                case SystemLanguage.Italian:
                    {
                        _currentContentLocation = _locations["IT"];
                        break;
                    }
                case SystemLanguage.Russian:
                    {
                        _currentContentLocation = _locations["RU"];
                        break;
                    }
                case SystemLanguage.Korean:
                    {
                        _currentContentLocation = _locations["KR"];
                        break;
                    }
                default:
                    {
                        _currentContentLocation = _locations["GLOBAL"];
                        break;
                    }
            }
        }
        
        BuildLocalizationMap();
    }

    public IEnumerator ResolveContentLocation(Action noInternet, Action serverError)
    {
        // PlayerPrefs.GetString returns an empty string for a missing key, so this branch runs
        // when no country code has ever been stored.
        if (PlayerPrefs.GetString(CountryCodeKey) == string.Empty)
        {
			bool finish = false;

			// Assignment replaces any handlers already on these events; both handlers set the
			// finish flag that the wait loop below polls.
			KiwiManager.Instance.OnGetCountrySuccessEvent = delegate(string countryCode)
			{
				SetContentLocation(countryCode);

				_contentLocationResolved = true;
				finish = true;
			};

            KiwiManager.Instance.OnGetCountryErrorEvent = delegate (string error)
            {
                serverError();
                finish = true;
            };

            // KiwiManager.GetCountry raises the success event with "CN" before it returns, so
            // finish is already true and the loop exits without yielding.
            KiwiManager.Instance.GetCountry();

			while(!finish)
			{
				yield return null;
			}

            PreloadFont(_charactersToPreload, _currentContentLocation.LocationLanguage);
        }
        else
        {
            _currentContentLocation = GetContentCountryFromPlayerPrefs();

            _contentLocationResolved = true;

            PreloadFont(_charactersToPreload, _currentContentLocation.LocationLanguage);

			yield return null;
        }

        // Reached on every path, including the error path, before the string map is rebuilt for
        // whichever location is now current.
        AnalyticsManager.Instance.SetPluginContentLocation(_currentContentLocation.LocationCode);

        BuildLocalizationMap();
    }

    void PreloadFont(FontCharacters charactersToPreload, string locationLanguage)
    {
        FontPreloader fontPreloader = FontPreloader.Create(charactersToPreload);
        fontPreloader.transform.SetParent(gameObject.transform);
        fontPreloader.PreloadFont(locationLanguage, _fonts);
    }

    public void SetContentLocation(string countryCode)
    {
        string countryCodeUpper = countryCode.ToUpper();

        // Stores the resolved location's code, not the input: "cn" becomes "CN", while an unknown
        // "zz" resolves to GLOBAL and stores "GLOBAL".
        _currentContentLocation = GetContentCountryByCountryCode(countryCodeUpper);
        PlayerPrefs.SetString(CountryCodeKey, _currentContentLocation.LocationCode);
        PlayerPrefs.Save();
        Debug.Log("ContentLocation: " + countryCodeUpper);
    }

    private LocationData GetContentCountryByCountryCode(string contentCode)
    {
        try
        {
            // An unknown code throws KeyNotFoundException and a null one throws
            // ArgumentNullException; both are caught and return the GLOBAL location.
            return _locations[contentCode];
        }
        catch (Exception e)
        {
            Debug.Log("Error: wrong country code. " + e.Message);
            return _locations["GLOBAL"];
        }
    }

    public LocationData GetContentCountryFromPlayerPrefs()
    {
        string countryCode = PlayerPrefs.GetString(CountryCodeKey, "GLOBAL");
        return GetContentCountryByCountryCode(countryCode);
    }

    public string GetAudioLanguage()
    {
        if (CurrentContentLocation != null)
        {
            return CurrentContentLocation.LocationLanguage;
        }

        return Language.English.ToString();
    }

    private void BuildLocalizationMap()
    {
        string language = GetAudioLanguage();

        // The language's position in SupportedLanguages selects the string from each entry; for
        // example, the list ["en-us", "pt-br"] with "pt-br" gives index 1. A code not in the list
        // logs an error and leaves the map unchanged.
        int languageIndex = _localizationData.SupportedLanguages.IndexOf(language);
        
        if (languageIndex >= 0)
        {
            foreach (LocalizationEntry entry in _localizationData.Data)
            {
                // Each Value must be as long as SupportedLanguages, which AddEntry checks; a
                // shorter list makes this indexer throw ArgumentOutOfRangeException.
                _localizationMap[entry.Key] = entry.Value[languageIndex];
            }
        }
        else
        {
            Debug.LogError("Invalid language: " + language);
        }
    }

    public bool StringKeyExists(string key)
    {
        return _localizationMap.ContainsKey(key);
    }

    public string GetString(string key, string defaultKey)
    {
        // The fallback key is not checked, so a missing defaultKey returns the not-found text from
        // the single-key overload.
        if (StringKeyExists(key))
        {
            return GetString(key);
        }
        else
        {
            return GetString(defaultKey);
        }
    }

    public string GetString(string key)
    {
        try
        {
            string result = _localizationMap[key];
            // Replaces each two-character sequence of a backslash followed by n in the stored text
            // with a real newline.
            result = result.Replace("\\n", "\n");
            return result;
        }
        catch (Exception e)
        {
            // A missing key throws KeyNotFoundException and a null key throws
            // ArgumentNullException; either is logged, and a not-found message is returned instead
            // of throwing.
            Debug.LogError("Localization entry: " + key + " error - " + e.Message);
            return "Localization entry: " + key + " Not Found";
        }
    }

    public void ChangeLanguage(string language)
    {
        // Rebuilds the map as BuildLocalizationMap does, but for the given language and without
        // changing the current location, so GetAudioLanguage still reports the location's language
        // and a later BuildLocalizationMap call overwrites this choice.
        int languageIndex = _localizationData.SupportedLanguages.IndexOf(language);

        if (languageIndex >= 0)
        {
            foreach (LocalizationEntry entry in _localizationData.Data)
            {
                _localizationMap[entry.Key] = entry.Value[languageIndex];
            }
        }
        else
        {
            Debug.LogError("Invalid language: " + language);
        }
    }
}
