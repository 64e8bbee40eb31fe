/*
 * Fixed set of location groups, each pairing an index with an uppercase region code, with lookups
 * from a string and from an int that fall back to UnitedStates when the input matches nothing. The
 * conversion dictionary and the array are built from the static instances, so a new group must be
 * added to both, with its array position equal to its index.
 */
using System.Collections.Generic;

public sealed class LocationGroup : TypeSafeEnum
{    
    /// <summary>
    /// These initializers run in textual order before the dictionary and array below, so those
    /// collections never see a null instance.
    /// </summary>
    public static readonly LocationGroup Brazil = new LocationGroup(0, "BR");
    public static readonly LocationGroup Canada = new LocationGroup(1, "CA");
    public static readonly LocationGroup GreatBritain = new LocationGroup(2, "GB");
    public static readonly LocationGroup UnitedStates = new LocationGroup(3, "US");
    public static readonly LocationGroup Global = new LocationGroup(4, "GLOBAL");
    public static readonly LocationGroup LatinAmerica = new LocationGroup(5, "LATAM");
    public static readonly LocationGroup France = new LocationGroup(6, "FR");
    public static readonly LocationGroup Germany = new LocationGroup(7, "DE");
    public static readonly LocationGroup Australia = new LocationGroup(8, "AU");
    public static readonly LocationGroup Spain = new LocationGroup(9, "ES");
    public static readonly LocationGroup Japan = new LocationGroup(10, "JP");
    public static readonly LocationGroup China = new LocationGroup(11, "CN");
    public static readonly LocationGroup Russia = new LocationGroup(12, "RU");
    public static readonly LocationGroup Taiwan = new LocationGroup(13, "TW");
    public static readonly LocationGroup Korea = new LocationGroup(14, "KR");
    public static readonly LocationGroup Italy = new LocationGroup(15, "IT");
    public static readonly LocationGroup Netherlands = new LocationGroup(16, "NL");
    public static readonly LocationGroup Malaysia = new LocationGroup(17, "MY");
    public static readonly LocationGroup India = new LocationGroup(18, "IN");
    public static readonly LocationGroup Thailand = new LocationGroup(19, "TH");

	// necessary for string to LocationGroup conversion
	private static Dictionary<string, LocationGroup> _dictionary = new Dictionary<string, LocationGroup>()
	{
		{ LocationGroup.Brazil.ToString(), LocationGroup.Brazil },
        { LocationGroup.Canada.ToString(), LocationGroup.Canada },
        { LocationGroup.GreatBritain.ToString(), LocationGroup.GreatBritain },
        { LocationGroup.UnitedStates.ToString(), LocationGroup.UnitedStates },
        { LocationGroup.Global.ToString(), LocationGroup.Global },
        { LocationGroup.LatinAmerica.ToString(), LocationGroup.LatinAmerica },
        { LocationGroup.France.ToString(), LocationGroup.France },
        { LocationGroup.Germany.ToString(), LocationGroup.Germany },
        { LocationGroup.Australia.ToString(), LocationGroup.Australia },
        { LocationGroup.Spain.ToString(), LocationGroup.Spain },
        { LocationGroup.Japan.ToString(), LocationGroup.Japan },
        { LocationGroup.China.ToString(), LocationGroup.China },
        { LocationGroup.Russia.ToString(), LocationGroup.Russia },
        { LocationGroup.Taiwan.ToString(), LocationGroup.Taiwan },
        { LocationGroup.Korea.ToString(), LocationGroup.Korea },
        { LocationGroup.Italy.ToString(), LocationGroup.Italy },
        { LocationGroup.Netherlands.ToString(), LocationGroup.Netherlands },
        { LocationGroup.Malaysia.ToString(), LocationGroup.Malaysia },
        { LocationGroup.India.ToString(), LocationGroup.India },
        { LocationGroup.Thailand.ToString(), LocationGroup.Thailand }
	};

	// necessary for int to LocationGroup conversion
    private static readonly LocationGroup[] _array = { Brazil, Canada,
      GreatBritain, UnitedStates, Global, LatinAmerica, France, Germany,
      Australia, Spain, Japan, China, Russia, Taiwan, Korea, Italy,
      Netherlands, Malaysia, India, Thailand };

	/// <summary>
	/// Returns the backing array itself, not a copy, so writing into it changes what FromInt
	/// returns for every caller.
	/// </summary>
	public static LocationGroup[] Elements
	{
		get{ return _array; }
	}
	
	/// <summary>
	/// With a private constructor, the only instances are the twenty static fields above.
	/// </summary>
	private LocationGroup(int value, string name)
		:base(value, name)
	{

	}

	public static LocationGroup FromString(string name)
	{
		// The lookup is case-sensitive on each instance's ToString() key: "BR" gives Brazil, while
		// "br" or an unknown code gives UnitedStates; null makes ContainsKey throw
		// ArgumentNullException.
		if(LocationGroup._dictionary.ContainsKey(name))
		{
			return LocationGroup._dictionary[name];
		}
		else
		{
			return LocationGroup.UnitedStates;
		}
	}

	public static LocationGroup FromInt(int value)
	{
		// Only the upper bound is checked: FromInt(4) gives Global, FromInt(20) or higher gives
		// UnitedStates, and a negative value throws IndexOutOfRangeException at the indexer.
		if(LocationGroup._array.Length > value)
		{
			return LocationGroup._array[value];
		}
		else
		{
			return LocationGroup.UnitedStates;
		}
	}
}
