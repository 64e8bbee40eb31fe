using UnityEngine;

/// <summary>
/// A tappable text that opens Url in the browser.
/// </summary>
public class Link : MonoBehaviour
{
	public string Url;

	private void OnClick()
	{
		if (!string.IsNullOrEmpty(Url))
		{
			Application.OpenURL(Url);
		}
	}
}
