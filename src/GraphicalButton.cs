using UnityEngine;

/// <summary>
/// Base of the sprite buttons of the parent menu: shrinks while pressed and returns to its size
/// when released. Subclasses that handle OnPress call base.OnPress.
/// </summary>
public class GraphicalButton : FeatureBase
{
	private const float PressedScale = 0.9f;

	private bool _pressed;
	private Vector3 _releasedScale;

	protected void OnPress(bool isDown)
	{
		if (isDown == _pressed)
			return;

		_pressed = isDown;
		if (isDown)
		{
			_releasedScale = transform.localScale;
			transform.localScale = _releasedScale * PressedScale;
		}
		else
		{
			transform.localScale = _releasedScale;
		}
	}
}
