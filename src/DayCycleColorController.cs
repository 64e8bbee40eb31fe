using UnityEngine;

/// <summary>
/// Tints the renderer of a world layer piece with its day or night colour, or a blend of both
/// while the sky changes.
/// </summary>
public class DayCycleColorController : MonoBehaviour
{
	public Color _dayColor = Color.white;
	public Color _nightColor = Color.white;

	public void SetAsDay()
	{
		SetColor(_dayColor);
	}

	public void SetAsNight()
	{
		SetColor(_nightColor);
	}

	/// <summary>
	/// t runs from 0 (day) to 1 (night).
	/// </summary>
	public void TransitionDayNight(float t)
	{
		SetColor(Color.Lerp(_dayColor, _nightColor, t));
	}

	/// <summary>
	/// t runs from 0 (night) to 1 (day).
	/// </summary>
	public void TransitionNightDay(float t)
	{
		SetColor(Color.Lerp(_nightColor, _dayColor, t));
	}

	private void SetColor(Color color)
	{
		Renderer layerRenderer = GetComponent<Renderer>();
		if (layerRenderer != null)
		{
			layerRenderer.material.color = color;
		}
	}
}
