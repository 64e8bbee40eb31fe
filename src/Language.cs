/*
 * Fixed set of Language values, each pairing an index with a locale code, with lookups from a
 * string and from an int that fall back to English when the input matches nothing. The dictionary
 * and the array are built from the static instances, so a new language must be added to both, with
 * its array position equal to its index.
 */
using System.Collections.Generic;

public sealed class Language : TypeSafeEnum
{    
	/// <summary>
	/// Static fields initialize in textual order, so these instances exist before the dictionary
	/// and array below read them; each array slot must match the index passed here for FromInt to
	/// return the matching value.
	/// </summary>
	public static readonly Language English = new Language(0, "en-us");
    public static readonly Language Spanish = new Language(1, "es-mx");
    public static readonly Language Portuguese = new Language(2, "pt-br");
    public static readonly Language French = new Language(3, "fr-fr");
    public static readonly Language German = new Language(4, "de-de");
    public static readonly Language Japanese = new Language(5, "ja-jp");
    public static readonly Language Chinese = new Language(6, "zh");
    public static readonly Language Russian = new Language(7, "ru");
    public static readonly Language ChineseTaiwan = new Language(8, "zh-tw");
    public static readonly Language Korean = new Language(9, "ko");
    public static readonly Language Italian = new Language(10, "it");
    public static readonly Language Dutch = new Language(11, "nl");
    public static readonly Language Malay = new Language(12, "ms");
    public static readonly Language Hindi = new Language(13, "hi");
    public static readonly Language Thai = new Language(14, "th");

	// necessary for string to language conversion
	private static Dictionary<string, Language> _dictionary = new Dictionary<string, Language>()
	{
		{ Language.English.ToString(), Language.English },
        { Language.Spanish.ToString(), Language.Spanish },
        { Language.Portuguese.ToString(), Language.Portuguese },
        { Language.French.ToString(), Language.French },
        { Language.German.ToString(), Language.German },
        { Language.Japanese.ToString(), Language.Japanese },
        { Language.Chinese.ToString(), Language.Chinese },
        { Language.Russian.ToString(), Language.Russian },
        { Language.ChineseTaiwan.ToString(), Language.ChineseTaiwan },
        { Language.Korean.ToString(), Language.Korean },
        { Language.Italian.ToString(), Language.Italian },
        { Language.Dutch.ToString(), Language.Dutch },
        { Language.Malay.ToString(), Language.Malay },
        { Language.Hindi.ToString(), Language.Hindi },
        { Language.Thai.ToString(), Language.Thai }
	};

	// necessary for int to language conversion
    private static readonly Language[] _array = { English, Spanish, Portuguese,
      French, German, Japanese, Chinese, Russian, ChineseTaiwan, Korean,
        Italian, Dutch, Malay, Hindi, Thai };

	public static Language[] Elements
	{
		get{ return _array; }
	}
	
	private Language(int value, string name)
		:base(value, name)
	{

	}

	public static Language FromString(string name)
	{
		// Keys are each instance's ToString() result, compared case-sensitively by the default
		// comparer; a null name makes ContainsKey throw ArgumentNullException.
		if(Language._dictionary.ContainsKey(name))
		{
			return Language._dictionary[name];
		}
		else
		{
			return Language.English;
		}
	}

	public static Language FromInt(int value)
	{
		// Only the upper bound is checked: FromInt(14) returns Thai, FromInt(15) returns English,
		// and a negative value reaches the indexer and throws IndexOutOfRangeException.
		if(Language._array.Length > value)
		{
			return Language._array[value];
		}
		else
		{
			return Language.English;
		}
	}
}
