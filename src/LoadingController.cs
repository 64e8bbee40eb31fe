/*
 * Drives a loading screen with a message label, a whole-number percentage label and an intro
 * sequence that runs as a coroutine. ShowLittleWorld waits two seconds and fades the logo out over
 * half a second. It then shows the skeleton, which plays "start" once and then loops "idle", and
 * fades the background in over one second. Each fade advances by frame time until the elapsed time
 * reaches its length.
 */
using UnityEngine;
using System.Collections;

public class LoadingController : MonoBehaviour {
	public UILabel _messageLabel;
	public UILabel _progressLabel;
	public Camera _camera;
	public SpriteRenderer _logoSpriteRender;
	public UITexture _background;
	public SkeletonAnimation _littleWorldSkeletonAnimation;
	public float _fadeTime = 1F;
	
	
	private void Awake(){
		_littleWorldSkeletonAnimation.gameObject.SetActive(false);
		_messageLabel.text = string.Empty;
		_progressLabel.text = string.Empty;
	}
	
	public void SetMesage(string message){
		_messageLabel.text = message;
	}
	
	public void SetProgress(float progress){
		// The cast truncates toward zero, so 0.457 shows as 45%.
		_progressLabel.text = string.Format("{0}%", (int)(progress*100));
	}
	
	public IEnumerator ShowLittleWorld(){
		yield return new WaitForSeconds(2f);
		// Yielding on StartCoroutine makes the sequence wait until the fade has finished.
		yield return StartCoroutine(LogoFadeOut(0.5f));
		
		Extensions.ForceSetActive(_littleWorldSkeletonAnimation.gameObject, true);
		_littleWorldSkeletonAnimation.state.SetAnimation(0, "start", false);
		_littleWorldSkeletonAnimation.state.AddAnimation(0, "idle", true, 0f);
		
		yield return StartCoroutine(BackgroundColorFade(1f));
	}
	
	private IEnumerator BackgroundColorFade(float fadeTime){
		Color transparent = Color.white;
		transparent.a = 0f;
		Color opaque = Color.white;
		opaque.a = 1f;
		
		float elapsed = 0f;
		// The last frame can push elapsed past fadeTime. Color.Lerp clamps the ratio to 1, so the
		// colour ends exactly at its target.
		while(elapsed < fadeTime){
			elapsed += Time.deltaTime;
			_background.color = Color.Lerp(transparent, opaque, elapsed / fadeTime);
			yield return null;
		}
	}
	
	private IEnumerator LogoFadeOut(float fadeTime){
		Color opaque = Color.white;
		Color transparent = Color.white;
		transparent.a = 0f;
		
		float elapsed = 0f;
		while(elapsed < fadeTime){
			elapsed += Time.deltaTime;
			_logoSpriteRender.color = Color.Lerp(opaque, transparent, elapsed / fadeTime);
			yield return null;
		}
	}
}
