// Replacement for LanleNia.Data, a font preloader for NGUI: FontCharacters (the characters to
// preload per language, an asset) and FontPreloader. Nothing is rendered here, so there is nothing
// to preload: the preloader removes itself.
using UnityEngine;

namespace LanleNia.Data
{
	public class FontCharacters : ScriptableObject
	{
	}

	public class FontPreloader : MonoBehaviour
	{
		public static FontPreloader Create(FontCharacters characters)
		{
			return new GameObject("FontPreloader").AddComponent<FontPreloader>();
		}

		public void PreloadFont(string language, UIFont[] fonts)
		{
			Destroy(gameObject);
		}
	}
}
