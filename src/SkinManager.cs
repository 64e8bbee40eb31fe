/*
 * Resolves scene names for the active skin and keeps the player's skin choice in PlayerPrefs. A
 * skin forced in the inspector is stored once per app version in Awake. Start then reads the
 * stored choice back, falling back to Classic, and takes the scene list from SceneManager. Name
 * lookups scan that list in order and accept the first entry of the wanted category whose skin
 * matches or is Universal.
 */
using System;
using UnityEngine;

public class SkinManager : MonoBehaviour
{
    private ScenesList _scenesList;
    public const SceneData.SkinType DefaultSkin = SceneData.SkinType.Classic;
    private static string FORCED_SKIN_KEY = "forcedSkin";
    private static string SKIN_KEY = "selectedSkin";
    /// <summary>
    /// Replaced in Start by the stored value, so this initial value holds only before Start.
    /// </summary>
    SceneData.SkinType _currentSkin = SceneData.SkinType.Submarine;
    /// <summary>
    /// Universal turns forcing off.
    /// </summary>
    public SceneData.SkinType _skinToForce = SceneData.SkinType.Submarine;
    public SceneData.SkinType CurrentSkin
    {
        get 
        {
            return _currentSkin;
        }
        set
        {
            // Every assignment is stored and saved at once.
            _currentSkin = value;
            PlayerPrefs.SetString(SKIN_KEY, _currentSkin.ToString());
            PlayerPrefs.Save();
        }
    }

    private static SkinManager _instance;
    public static SkinManager Instance
    {
        get 
        {
            // Found lazily with FindObjectOfType and cached; returns null after a warning when
            // none exists.
            if (_instance == null)
            {
                _instance = (SkinManager)FindObjectOfType(typeof(SkinManager));
                
                if (_instance == null)
                {
                    Debug.LogWarning("SkinManager: Something is realy wrong here!");
                }
            }   
            return _instance;
        }
    }
        
    void Awake()
    {
        if (_skinToForce != SceneData.SkinType.Universal)
        {
            // The stored app version marks that forcing already happened for this version. A skin
            // the player picks later therefore survives restarts until the version changes.
            if (!string.Equals(PlayerPrefs.GetString(FORCED_SKIN_KEY, string.Empty), Application.version))
            {
                CurrentSkin = _skinToForce;
                PlayerPrefs.SetString(FORCED_SKIN_KEY, Application.version);
                PlayerPrefs.Save();
            }
        }
    }

    void Start()
    {
        _scenesList = SceneManager.Instance.ScenesList;
        try {
            // A missing key defaults to Classic, and a stored string that is not a SkinType name
            // also ends as Classic.
            _currentSkin = (SceneData.SkinType)Enum.Parse(typeof(SceneData.SkinType), 
                                                          PlayerPrefs.GetString(SKIN_KEY, SceneData.SkinType.Classic.ToString()));
        } catch(Exception) { 
            _currentSkin = SceneData.SkinType.Classic;
        }
    }

	/// <summary>
	/// Same search as GetSceneName but for the given skin, with an empty string when nothing
	/// matches. The first matching entry wins, so a Universal entry listed before the skin's own
	/// entry is returned instead.
	/// </summary>
	public string GetSceneNameFromSkin(SceneData.SkinType type, SceneData.SceneCategory sceneCategory)
	{
		foreach(SceneData sData in _scenesList.SceneData)
		{
			if( sData.Category == sceneCategory)
			{		
				if(sData.Type == type ||
				   sData.Type == SceneData.SkinType.Universal)
				{	
					return sData.Name;
				}
			}
		}
		
		Debug.Log("[SkinManager] No name found for: "+ sceneCategory);
		
		return string.Empty;
	}

	/// <summary>
	/// Needs Start to have run, since _scenesList is set there.
	/// </summary>
	public string GetSceneName(SceneData.SceneCategory sceneCategory)
	{
		foreach(SceneData sData in _scenesList.SceneData)
		{
			if( sData.Category == sceneCategory)
			{		
				if(sData.Type == _currentSkin ||
				   sData.Type == SceneData.SkinType.Universal)
				{	
					return sData.Name;
				}
			}
		}
		
		Debug.Log("[SkinManager] No name found for: "+ sceneCategory);
		
		return string.Empty;
	}

    public bool UseBannerV3()
    {
        return _currentSkin != SceneData.SkinType.Vintage && _currentSkin != SceneData.SkinType.IdeasKids;
    }
	
	/// <summary>
	/// Any skin type without a case gives an empty string.
	/// </summary>
	public static string GetSkinSceneDirectory(SceneData.SkinType type) {
		switch (type) {
		case SceneData.SkinType.Universal: 
			return "Assets/Project/Scenes/";
		case SceneData.SkinType.Classic: 
			return "Assets/Project/Scenes/SkinScenes/ClassicSkin/";
		case SceneData.SkinType.IdeasKids:
			return "Assets/Project/Scenes/SkinScenes/IdeasKidsSkin/";
		case SceneData.SkinType.Submarine:
			return "Assets/Project/Scenes/SkinScenes/SubmarineSkin/";
        case SceneData.SkinType.Farm:
		        return "Assets/Project/Scenes/SkinScenes/FarmSkin/";
		case SceneData.SkinType.China:
			return "Assets/Project/Scenes/SkinScenes/ChinaSkin/";
		}
		return string.Empty;
	}

    /// <summary>
    /// Only the stored preference changes; _currentSkin keeps its value until Start reads the
    /// preference.
    /// </summary>
    public void SetDefaultSkin()
    {
        PlayerPrefs.SetString(SKIN_KEY, SceneData.SkinType.Classic.ToString());
        PlayerPrefs.Save();
    }
}
