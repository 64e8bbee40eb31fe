// Replacement for LanleNia.Data, a font preloader for NGUI: FontCharacters (the characters to
// preload per language, an asset) and FontPreloader. Nothing is rendered here, so preloading only
// picks the language's characters, logs them against the fonts and removes the preloader.
using System;
using UnityEngine;

namespace LanleNia.Data
{
	public class FontCharacters : ScriptableObject
	{
		[Serializable]
		public class Entry
		{
			public string language;
			public string characters;
		}

		public Entry[] entries = new Entry[0];
	}

	public class FontPreloader : MonoBehaviour
	{
		FontCharacters mCharacters;

		public static FontPreloader Create(FontCharacters characters)
		{
			FontPreloader preloader = new GameObject("FontPreloader").AddComponent<FontPreloader>();
			preloader.mCharacters = characters;
			return preloader;
		}

		public void PreloadFont(string language, UIFont[] fonts)
		{
			string characters = "";
			if (mCharacters != null)
				foreach (FontCharacters.Entry e in mCharacters.entries)
					if (e.language == language) characters = e.characters ?? "";
			Debug.Log("[FontPreloader] " + language + ": " + characters.Length + " characters for " + (fonts == null ? 0 : fonts.Length) + " fonts");
			Destroy(gameObject);
		}
	}
}
