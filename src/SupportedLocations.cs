/*
 * Asset that lists LocationData entries; LocationProvider indexes them by code in Awake.
 */
using UnityEngine;

public class SupportedLocations : ScriptableObject
{
    public LocationData[] _locations;
    public LocationData[] Locations
    {
        get { return _locations; }
    }
}
