using UnityEngine;

public static class AnimationUtils
{
	/// <summary>
	/// Called every frame: rocks the object about z, up to angle radians either way, at speed
	/// radians of phase per second.
	/// </summary>
	public static void Shake(GameObject target, float angle, float speed)
	{
		float degrees = angle * Mathf.Sin(Time.time * speed) * Mathf.Rad2Deg;
		target.transform.localRotation = Quaternion.Euler(0f, 0f, degrees);
	}
}
