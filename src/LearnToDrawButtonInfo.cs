/*
 * Holds the title, frame count and video file format of one lesson entry, read from a MiniJSON
 * dictionary.
 */
using System.Collections.Generic;
using MiniJSON;

public class LearnToDrawButtonInfo
{
	private string _title;
	private int _frameCount;
	private string _videoFileFormat;

	public LearnToDrawButtonInfo ()
	{
		this._title = string.Empty;
		this._frameCount = 0;
		this._videoFileFormat = string.Empty;
	}

	public string title
	{
		get{ return this._title;}
		set{ this._title = value;}
	}

	public int frameCount
	{
		get{ return this._frameCount;}
		set{ this._frameCount = value;}
	}	

	public string videoFileFormat
	{
		get{ return this._videoFileFormat;}
		set{ this._videoFileFormat = value;}
	}

	public static LearnToDrawButtonInfo FromJson(string json)
	{
		// JSON that is not an object casts to null, and FromDictionary turns that into an empty
		// info.
		var dictionariedData = Json.Deserialize(json) as Dictionary<string, object>;
		return LearnToDrawButtonInfo.FromDictionary(dictionariedData);
	}

	public static LearnToDrawButtonInfo FromDictionary(Dictionary<string, object> dictionariedData)
	{
		LearnToDrawButtonInfo info = new LearnToDrawButtonInfo();
		// A null dictionary yields the defaults: empty strings and a frame count of 0. The long
		// frame count is narrowed to int.
		if(dictionariedData != null)
		{
			info.title = dictionariedData.GetString("title");
			info.frameCount = (int)dictionariedData.GetLong("frameCount");
			info.videoFileFormat = dictionariedData.GetString("videoFileFormat");
		}
		return info;
	}
}
