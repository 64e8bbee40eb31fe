using System.Collections;
using UnityEngine;

/// <summary>
/// Spinner (a SpinController in the prefab) shown while a request is pending; it ignores Escape
/// and closes only through Hide.
/// </summary>
public class LoadingPopup : AbstractPopup
{
	public GameObject _spinner;

	public void Show()
	{
		_spinner.SetActive(true);
	}

	public void Hide()
	{
		_spinner.SetActive(false);
		Close();
	}

	public override IEnumerator Init()
	{
		yield return null;
	}

	public override IEnumerator Exit()
	{
		yield return null;
	}
}
