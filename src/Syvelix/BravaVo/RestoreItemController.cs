/*
 * Clickable restore entry for one partner carrier. Init sets the label, builds a partner restore
 * controller from the carrier data, and starts loading the carrier thumbnail into a cache folder
 * under persistentDataPath. A click fires the stored action and then starts the restore.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using Syvelix.BravaVo;
using System.Collections.Generic;

namespace Syvelix.BravaVo {
[RequireComponent(typeof(Collider))] 
public class RestoreItemController : MonoBehaviour {
    private const string ThumbsFolder = "/Carriers/";

	public UIDragScrollView _dragScrolView;
	public UILabel _label;

	private Action _clickAction;	
	public UITexture _texture;

	private string _imageUrl;
	private RestoreController _restoreController;

	public UITexture Texture {
		set {_texture = value;}
	}
	
	public void Init(string text, 
		string countryCode,
		string carrierId,
		int dddLength,
		int phoneLength,
		string carrierSku,
		List<string> dddNineDigits,
		string linkText,
		string linkUrl,
		string imageUrl,
		Action clickAction) {

		Directory.CreateDirectory(Application.persistentDataPath + "//Carriers/");

		_clickAction = clickAction;
		_imageUrl = imageUrl;
		_label.text = text;
		
		_restoreController = RestoreFactory.CreateRestoreControllerPartner(dddLength, phoneLength, countryCode, carrierId, carrierSku, dddNineDigits, linkText, linkUrl);
		StartCoroutine(GetThumb());
	}

		
	/// <summary>
	/// Called on click through the required collider; the stored action runs before the restore
	/// begins.
	/// </summary>
	void OnClick() {
		_clickAction.Fire();
		_restoreController.Restore();
	}

	public Vector2 GetSize() {
		return _texture.localSize;
	}

	/// <summary>
	/// The cache file takes the last segment of the URL path, so an image at /img/logo.png is
	/// stored as Carriers/logo.png. The label is hidden while loading; on failure the placeholder
	/// texture is destroyed and the label comes back as the fallback.
	/// </summary>
	IEnumerator GetThumb() {
		Uri uri = new Uri(_imageUrl);

		string filePath = Application.persistentDataPath + ThumbsFolder + Path.GetFileName(uri.LocalPath);

		Texture2D image = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		
		_label.gameObject.SetActive(false);

		yield return StartCoroutine(DownloadManager.Instance.DownloadImage(filePath, _imageUrl, image, 
			() => {
				_texture.mainTexture = image; 
			}, 
			() => {
				Destroy(image);
				_label.gameObject.SetActive(true);
			}, 
			false));
	}		
}
}
