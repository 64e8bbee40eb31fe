using System.Collections;
using UnityEngine;

/// <summary>
/// Shown when the catalogue is stale: reloads it and, when it changed, the characters' videos and
/// thumbnails, stamps the check time and closes. It cannot be closed before that.
/// </summary>
public class LoadNewDataScreen : AbstractPopup
{
	public UILabel _message;

	public UILabel _errorLabel;

	public void Load()
	{
		_message.text = LocationProvider.Instance.GetString("LoadingNewDataKey");
		_errorLabel.gameObject.SetActive(false);
		StartCoroutine(LoadData());
	}

	public override IEnumerator Init()
	{
		yield return null;
	}

	public override IEnumerator Exit()
	{
		yield return null;
	}

	private IEnumerator LoadData()
	{
		LoadDataManager loadDataManager = LoadDataManager.Instance;
		bool hasNewContent = false;
		yield return StartCoroutine(loadDataManager.LoadCharacterJson(ShowInternetNotFoundError, newContent => hasNewContent = newContent));
		if (hasNewContent)
		{
			yield return StartCoroutine(loadDataManager.LoadCharacters());
			yield return StartCoroutine(loadDataManager.LoadCharactersThumbs());
		}
		loadDataManager.InitLastUpdateCheckInTicks();
		Close();
	}

	private void ShowInternetNotFoundError()
	{
		_errorLabel.text = LocationProvider.Instance.GetString("InternetNotFoundKey");
		_errorLabel.gameObject.SetActive(true);
	}
}
