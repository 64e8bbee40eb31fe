using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension helpers shared by the whole game.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// Invokes the action when it has listeners; a null action does nothing.
	/// </summary>
	public static void Fire(this Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void Fire<T>(this Action<T> action, T value)
	{
		if (action != null)
		{
			action(value);
		}
	}

	public static void ForceSetActive(this GameObject gameObject, bool active)
	{
		gameObject.SetActive(active);
	}

	/// <summary>
	/// Re-parents the child and keeps the local position, rotation and scale it had before, so a
	/// prefab keeps its own layout under the new parent.
	/// </summary>
	public static void SetParentAndCopyTransform(this Transform child, Transform parent)
	{
		Vector3 localPosition = child.localPosition;
		Quaternion localRotation = child.localRotation;
		Vector3 localScale = child.localScale;

		child.parent = parent;
		child.localPosition = localPosition;
		child.localRotation = localRotation;
		child.localScale = localScale;
	}

	/// <summary>
	/// Plays the default clip and ends once it has stopped; it always waits at least one frame.
	/// </summary>
	public static IEnumerator PlayUntilTheEnd(this Animation animation)
	{
		animation.Play();
		do
		{
			yield return null;
		}
		while (animation.isPlaying);
	}

	/// <summary>
	/// Shuffles a list or an array in place (Fisher-Yates).
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T value = list[i];
			list[i] = list[j];
			list[j] = value;
		}
	}
}
