using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen cover used around scene switches: FadeOut brings it in, FadeIn takes it away. Both
/// last _duration seconds; the cover is hidden when it is fully clear.
/// </summary>
public class FadeController : MonoBehaviour
{
	public float _duration = 0.3f;

	private Renderer _renderer;

	private void Awake()
	{
		_renderer = GetComponent<Renderer>();
		SetAlpha(Color.clear, 0f);
	}

	public IEnumerator FadeOut(Color color)
	{
		return Fade(color, 0f, 1f);
	}

	public IEnumerator FadeIn(Color color)
	{
		return Fade(color, 1f, 0f);
	}

	private IEnumerator Fade(Color color, float from, float to)
	{
		for (float time = 0f; time < _duration; time += Time.deltaTime)
		{
			SetAlpha(color, Mathf.Lerp(from, to, time / _duration));
			yield return null;
		}
		SetAlpha(color, to);
	}

	private void SetAlpha(Color color, float alpha)
	{
		if (_renderer != null)
		{
			color.a = alpha;
			_renderer.material.color = color;
			_renderer.enabled = alpha > 0f;
		}
	}
}
