// Stand-in for the SVM video URL signing service: it signs nothing and hands the URL back as it
// is, which the content server stand-in serves unsigned.
using System;
using System.Collections;

public static class SVMClient
{
	public static IEnumerator GetSignedUrl(string url, Action<string> onSigned)
	{
		onSigned(url);
		yield break;
	}
}
