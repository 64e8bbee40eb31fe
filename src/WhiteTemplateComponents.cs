/*
 * Serializable holder for the white popup's title, message and restore labels and its image
 * anchor. SetupContentImage puts a fresh white content sprite from ContentTextureManager under the
 * anchor at draw depth 3, or does nothing when no manager is awake.
 */
using System;
using UnityEngine;

[Serializable]
public class WhiteTemplateComponents {

    public UILabel _title;
    public UILabel _text01;
    public UILabel _restoreText;
    public GameObject _imageAnchor;
    public UISprite _image02;

    public UILabel Title
    {
        get { return _title; }
    }

    public UILabel Text01
    {
        get { return _text01; }
    }

    public UILabel RestoreText
    {
        get { return _restoreText; }
    }

    public void SetupContentImage()
    {
        UISprite texture = ContentTextureManager.GetWhiteSubscriptionPopupContentTexture();
        if (texture != null) {
            texture.transform.SetParentAndCopyTransform(_imageAnchor.transform);
            texture.depth = 3;
        }
    }
}
