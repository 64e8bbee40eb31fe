/*
 * Fades the promo screen's three panels between 0 and their own target alphas. Awake hides all of
 * them, then PromocodeScreen drives FadeIn and FadeOut with curve percents. The backdrop fade
 * panel peaks at 0.5, so it stays half transparent while the content reaches full opacity.
 */
using UnityEngine;

public class PromocodeScreenContentController : MonoBehaviour
{	
	#region Public Members
	
	public UIPanel				_fadePanel;
	public UIPanel				_contentBgPanel;
	public UIPanel				_contentPanel;
	
	#endregion //Public Members

	#region Private Members


	/// <summary>
	/// Target alphas reached at percent 1 in FadeIn, and the start values of FadeOut.
	/// </summary>
	private float 				_fadePanelAlpha = 0.5f;
	private float				_contentBgPanelAlpha = 1.0f;
	private float				_contentPanelAlpha = 1.0f;

	#endregion //Private Members
	
	#region MonoBehaviour Methods
	
	private void Awake()
	{
		_fadePanel.alpha		= 0.0f;
		_contentBgPanel.alpha	= 0.0f;
		_contentPanel.alpha		= 0.0f;
	}

	#endregion //MonoBehaviour Methods
	
	#region Called Methods

	public void FadeIn(float percent)
	{
		// At percent 0.5 the fade panel is 0.25, and the background and content panels are 0.5.
		_fadePanel.alpha 		= (_fadePanelAlpha - 0) * percent + 0;
		_contentBgPanel.alpha 	= (_contentBgPanelAlpha - 0) * percent + 0;
		_contentPanel.alpha		= (_contentPanelAlpha - 0) * percent + 0;
	}

	public void FadeOut(float percent)
	{
		// Each panel goes from its target down to 0. At percent 0.5 the fade panel is 0.5 − 0.25 =
		// 0.25, and the other two are 0.5.
		_fadePanel.alpha		= (_fadePanelAlpha * percent - 0) * (-1) + _fadePanelAlpha;
		_contentBgPanel.alpha 	= (_contentBgPanelAlpha * percent - 0) * (-1) + _contentBgPanelAlpha;
		_contentPanel.alpha		= (_contentPanelAlpha * percent - 0) * (-1) + _contentPanelAlpha;
	}
	
	#endregion //Called Methods
}
