/*
 * Serializable pair of a key and its per-language strings; the constructor starts Value as an
 * empty list, not null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LocalizationEntry
{
	public string _key;
    public List<string> _value;

	public LocalizationEntry()
	{
		_value = new List<string>();
	}

    public string Key
    {
        get { return _key; }
        set { _key = value; }
    }

    public List<string> Value
    {
        get { return _value; }
        set { _value = value; }
    }
}
