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
		for (var i = 0; i < list.Count; i++)
		{
			Debug.Log(list[i]);
		}
	}
}
