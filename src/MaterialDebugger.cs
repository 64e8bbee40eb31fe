using System;
using System.Collections.Generic;
using UnityEngine;

public class MaterialDebugger
{
	public static void ListMaterial()
	{
		// Includes textures that are not in the scene, so the count covers every loaded texture.
		var l = Resources.FindObjectsOfTypeAll(typeof(Texture));

		var list = new List<string>();

		foreach (var obj in l)
		{
			var t = obj as Texture;

			if (t != null)
			{
				list.Add($"{t.name}({t.width}x{t.height})");
			}
		}

		Debug.Log("Textures: " + list.Count);
		// Only every second entry is logged, so entries at odd indexes never appear even though
		// the count covers all of them.
		for (var i = 0; i < list.Count; i += 2)
		{
			Debug.Log(list[i]);
		}
	}
}
