/*
 * Serializable holder for the orange popup's labels and image anchor, filled in the inspector.
 * SetupContentImage fetches a fresh orange content sprite from ContentTextureManager and, when one
 * exists, parents it under the anchor at draw depth 3. When no manager is awake it does nothing.
 */
using System;
using UnityEngine;

[Serializable] 
public class OrangeTemplateComponents {
    public GameObject _imageAnchor;
    
    public UILabel _title;
    public UILabel _subtitle;
    public UILabel _restoreText;
    
    public UILabel Title {
        get {return _title;}
    }
    public UILabel Subtitle {
        get {return _subtitle;}
    }
    public UILabel RestoreText {
        get {return _restoreText;}
    }

    public void SetupContentImage() {
        UISprite texture = ContentTextureManager.GetOrangeSubscriptionPopupContentTexture();
        if (texture != null) {
            texture.transform.SetParentAndCopyTransform(_imageAnchor.transform);
            texture.depth = 3;
        }
    }
}
