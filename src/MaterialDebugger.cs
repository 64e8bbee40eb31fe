/*
 * Logs how many Texture objects Unity currently holds in memory, including assets not placed in a
 * scene, then logs each one's name and pixel size on its own line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaterialDebugger
{
	public static void ListMaterial()
	{
		var textures = Resources.FindObjectsOfTypeAll(typeof(Texture));

		var descriptions = new List<string>();

		foreach (var obj in textures)
		{
			var t = obj as Texture;

			if (t != null)
			{
				descriptions.Add($"{t.name}({t.width}x{t.height})");
			}
		}

		Debug.Log("Textures: " + descriptions.Count);
		for (var i = 0; i < descriptions.Count; i++)
		{
			Debug.Log(descriptions[i]);
		}
	}
}
