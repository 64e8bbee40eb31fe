/*
 * Keeps one persistent scene object that holds three popup content sprite prefabs and hands out
 * fresh copies of them. It also maps a location group name to the name of its content scene. The
 * static getters go through the instance stored by the latest Awake, so they return null until
 * some ContentTextureManager has woken. The template component classes call these getters, then
 * parent and layer the returned clone themselves, because the clone is created with no parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContentTextureManager : MonoBehaviour {
    /// <summary>
    /// Scene names returned by GetContentSceneName; ContentUSSceneName is also the fallback for any
    /// group that does not match.
    /// </summary>
    public static string ContentAUSceneName = "ContentAU";
    public static string ContentBRSceneName = "ContentBR";
    public static string ContentCASceneName = "ContentCA";
    public static string ContentDESceneName = "ContentDE";
    public static string ContentESSceneName = "ContentES";
    public static string ContentFRSceneName = "ContentFR";
    public static string ContentGBSceneName = "ContentGB";
    public static string ContentUSSceneName = "ContentUS";
    public static string ContentCNSceneName = "ContentCN";
    public static string ContentJPSceneName = "ContentJP";
    public static string ContentLATAMSceneName = "ContentLATAM";

    /// <summary>
    /// Prefabs to clone, one per popup template colour; the code here uses them only as sources for
    /// Instantiate.
    /// </summary>
    public UISprite _purpleSubscriptionPopupContentTexture;
    public UISprite _whiteSubscriptionPopupContentTexture;
    public UISprite _orangeSubscriptionPopupContentTexture;
    
    private static ContentTextureManager _instance;

    /// <summary>
    /// Each Awake overwrites the shared instance, so the last manager to wake serves all static
    /// getters, and DontDestroyOnLoad keeps it alive across scene loads.
    /// </summary>
    private void Awake() {
        _instance = this;
        DontDestroyOnLoad (this);
    }

    /// <summary>
    /// Returns a new clone on every call rather than a shared sprite, so each popup owns its own
    /// copy and must parent it.
    /// </summary>
    public static UISprite GetPurpleSubscriptionPopupContentTexture() {
        if (_instance == null)
            return null;
        return _instance.InstantiatePurpleSubscriptionPopupContentTexture();
    }

    public static UISprite GetWhiteSubscriptionPopupContentTexture() {
        if (_instance == null)
            return null;
        return _instance.InstantiateWhiteSubscriptionPopupContentTexture();
    }

    public static UISprite GetOrangeSubscriptionPopupContentTexture() {
        if (_instance == null)
            return null;
        return _instance.InstantiateOrangeSubscriptionPopupContentTexture();
    }
    
    /// <summary>
    /// Builds the table on each call and matches keys case-sensitively against LocationGroup member
    /// names. For example, "Germany" yields "ContentDE", while "germany" or any name not among the
    /// eleven keys yields "ContentUS".
    /// </summary>
    public static string GetContentSceneName(string locationGroup) {
        Dictionary<string, string> scenesTable = new Dictionary<string, string>() {
            {LocationGroup.Australia.ToString(), ContentAUSceneName},
            {LocationGroup.Brazil.ToString(), ContentBRSceneName},
            {LocationGroup.Canada.ToString(), ContentCASceneName},
            {LocationGroup.Germany.ToString(), ContentDESceneName},
            {LocationGroup.Spain.ToString(), ContentESSceneName},
            {LocationGroup.France.ToString(), ContentFRSceneName},
            {LocationGroup.UnitedStates.ToString(), ContentUSSceneName},
            {LocationGroup.GreatBritain.ToString(), ContentGBSceneName},
            {LocationGroup.LatinAmerica.ToString(), ContentLATAMSceneName},
            {LocationGroup.Japan.ToString(), ContentJPSceneName},
			{LocationGroup.China.ToString(), ContentCNSceneName},
        };

        return scenesTable.ContainsKey(locationGroup) ? scenesTable[locationGroup] : ContentUSSceneName;
    }

    /// <summary>
    /// Clones the whole GameObject of the prefab and returns the UISprite on the clone; the clone
    /// has no parent until the caller assigns one.
    /// </summary>
    private UISprite InstantiateTexture (UISprite prefab)
    {
        GameObject texture = (GameObject) Instantiate (prefab.gameObject);
        UISprite newTexture = texture.GetComponent<UISprite> ();
        return newTexture;
    }

    public UISprite InstantiatePurpleSubscriptionPopupContentTexture() {
        return InstantiateTexture(_purpleSubscriptionPopupContentTexture);
    }

    public UISprite InstantiateWhiteSubscriptionPopupContentTexture() {
        return InstantiateTexture(_whiteSubscriptionPopupContentTexture);
    }

    public UISprite InstantiateOrangeSubscriptionPopupContentTexture() {
        return InstantiateTexture(_orangeSubscriptionPopupContentTexture);
    }
}
