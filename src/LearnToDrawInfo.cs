/*
 * Carries the fields that LearnToDrawButton passes to the Android lesson activity, turned into a
 * JSON object by ToJson.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class LearnToDrawInfo
{
	private string _title;
	private string _path;
	private int _frameCount;
	private string _fileName;
	private string _note;

	public string title
	{
		get{ return this._title;}
		set{ this._title = value;}
	}

	public string path
	{
		get{ return this._path;}
		set{ this._path = value;}
	}
	
	public int frameCount
	{
		get{ return this._frameCount;}
		set{ this._frameCount = value;}
	}	
	
	public string fileName
	{
		get{ return this._fileName;}
		set{ this._fileName = value;}
	}

	public string note
	{
		get{ return this._note;}
		set{ this._note = value;}
	}	

	/// <summary>
	/// Writes five keys named like the properties. If serialization throws, the error is logged and
	/// an empty string is returned, which LearnToDrawButton treats as having no lesson to launch.
	/// </summary>
	public string ToJson()
	{
		try
		{
			var data = new Dictionary<string, object>();
			data["title"] = this._title;
			data["path"] = this._path;
			data["frameCount"] = this._frameCount;
			data["fileName"] = this._fileName;
			data["note"] = this._note;
			
			
 
			var json = Json.Serialize(data);
			return json;
		}
		catch (System.Exception ex)
		{
			Debug.LogError("LearnToDrawInfo.ToJson Error: Could not convert it to json! " + ex.Message);
		}
		
		return string.Empty;
	}
}
