/*
 * Serializable holder for the purple popup's group, image anchor and six labels. They are assigned
 * in the inspector and exposed through read-only properties that SubscriptionPopupPurple uses.
 */
using UnityEngine;
using System;

[Serializable] 
public class PurpleTemplateComponents {
    public GameObject _group;
    
    public GameObject _imageAnchor;
    
    public UILabel _title;
    public UILabel _subtitle;
    public UILabel _text01;
    public UILabel _text02;
    public UILabel _text03;    
    public UILabel _restoreText;
    
    public UILabel Title {
        get {return _title;}
    }
    public UILabel Subtitle {
        get {return _subtitle;}
    }
    public UILabel Text01 {
        get {return _text01;}
    }    
    public UILabel Text02 {
        get {return _text02;}
    }    
    public UILabel Text03 {
        get {return _text03;}
    }
    public UILabel RestoreText {
        get {return _restoreText;}
    }
    
    /// <summary>
    /// Hides everything under the group by deactivating its root object; the labels keep their
    /// text.
    /// </summary>
    public void DisableAllComponents() {
        _group.SetActive(false);
    }

    /// <summary>
    /// Gets a new clone from ContentTextureManager on each call, so calling this twice adds two
    /// images. A null result, meaning no manager is awake, is skipped.
    /// </summary>
    public void SetupContentImage() {
        UISprite texture = ContentTextureManager.GetPurpleSubscriptionPopupContentTexture();
        if (texture != null) {
            texture.transform.SetParentAndCopyTransform(_imageAnchor.transform);
            texture.depth = 3;
        }
    }
}
