using System;
using UnityEngine;

/// <summary>
/// A script which controls how the help buttons are localized.
/// </summary>

public class HelpButtonLocalizer : MonoBehaviour {


    public GameObject _ideasKidsESButton, _ideasKidsPTButton;

    // Use this for initialization
    private void Start()
    {
        // The second button is destroyed at start, and only the first one stays in the scene.
        if (_ideasKidsPTButton != null)
        {
            Destroy(_ideasKidsPTButton);
            _ideasKidsPTButton = null;
        }
    }
}

public class InteractableItem : MonoBehaviour   
{ 
	protected void LogInteraction()
	{
		LogInteraction(gameObject.name);
	}
	
	protected void LogInteraction(string name)
	{
		// Errors are caught and only logged as a warning, so a failed analytics call never breaks
		// the interaction.
		try
		{
			var rawScene = SceneManager.Instance.CurrentScene;
			var view = rawScene.ToString();
			var viewType = SceneData.SceneCategoryType(rawScene).ToString();
			var skin = SkinManager.Instance.CurrentSkin.ToString();
			
			// Removes the skin name and any trailing digits or spaces, so copies of the same item
			// log under one name.
			name = name.Replace(skin,string.Empty).TrimEnd("0123456789 ".ToCharArray());
			var parameters = new System.Collections.Generic.Dictionary<string, string>()
			{
				{"Name",name},	// Interactable Name (i.e. Babu Boo Boo, School Sign, Witch Boo Boo, Shiny Clouds...)
				{"Skin", skin },	// Skin (Present for now, but will be replaced in the future for something that will tell if shiny shadows are active or not)
				{"View Name", view},	// Scene Name (i.e. Escola/ School scene)
				{"View Type", viewType}	// Scene Type (i.e School in this case, but could also be world zones (i.e. castle), videos 360-3D-tour... etc. There's an internal function in SceneManager to get this kind of info
			};
			AnalyticsManager.Instance.LogEvent("App Interaction", parameters);
		}
		catch 
		{
			Debug.LogWarning("Failed to log App Interaction event");
		}
	}
}
