using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib.Checksum;

/// <summary>
/// One GET through WWW, kept in memory or written to a file. A failed request leaves no file
/// behind, because callers treat an existing file as downloaded.
/// </summary>
public class HTTPDownloader
{
	public enum State
	{
		None,
		Downloading,
		Finished,
		Error
	}

	public enum Error
	{
		None,
		NoInternet,
		Http,
		File
	}

	private string _url;
	private string _pathToSave;
	private int _bufferSize;

	private State _state = State.None;
	private Error _error = Error.None;
	private int _httpStatusCode;
	private byte[] _bytes;
	private long _crc;

	public HTTPDownloader(string url)
	{
		this._url = url;
	}

	public HTTPDownloader(string url, string pathToSave, int bufferSize)
	{
		this._url = url;
		this._pathToSave = pathToSave;
		this._bufferSize = bufferSize > 0 ? bufferSize : 4096;
	}

	public State DownloadState { get { return this._state; } }
	public Error DownloadError { get { return this._error; } }

	/// <summary>
	/// 0 when no response came back.
	/// </summary>
	public int DownloadHttpStatusCode { get { return this._httpStatusCode; } }

	/// <summary>
	/// Null when the download went to a file.
	/// </summary>
	public byte[] Bytes { get { return this._bytes; } }

	/// <summary>
	/// CRC-32 of the bytes received, as an unsigned value.
	/// </summary>
	public long Crc { get { return this._crc; } }

	/// <summary>
	/// Progress goes from 0 to scale, e.g. 0.75 when a later step fills the rest of the bar. A
	/// missing connection or no response is NoInternet; a status of 400 or more is Http.
	/// </summary>
	public IEnumerator Download(Action<float, int, int> progress, float scale)
	{
		this._state = State.Downloading;
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// As a request would: never inside the call that starts the download.
			yield return null;
			this.Fail(Error.NoInternet, "no connection");
			yield break;
		}
		using (WWW www = new WWW(this._url))
		{
			while (!www.isDone)
			{
				if (progress != null)
				{
					progress(www.progress * scale, www.bytesDownloaded, GetContentLength(www.responseHeaders));
				}
				yield return null;
			}
			this._httpStatusCode = GetStatusCode(www.responseHeaders);
			if (this._httpStatusCode == 0)
			{
				this.Fail(Error.NoInternet, www.error);
				yield break;
			}
			if (this._httpStatusCode >= 400 || !string.IsNullOrEmpty(www.error))
			{
				this.Fail(Error.Http, www.error);
				yield break;
			}
			byte[] bytes = www.bytes;
			Crc32 crc = new Crc32();
			crc.Update(new ArraySegment<byte>(bytes));
			this._crc = crc.Value;
			if (this._pathToSave == null)
			{
				this._bytes = bytes;
			}
			else if (!this.Save(bytes))
			{
				yield break;
			}
			this._state = State.Finished;
			if (progress != null)
			{
				progress(scale, bytes.Length, bytes.Length);
			}
		}
	}

	private bool Save(byte[] bytes)
	{
		try
		{
			using (FileStream fileStream = new FileStream(this._pathToSave, FileMode.Create))
			{
				for (int offset = 0; offset < bytes.Length; offset += this._bufferSize)
				{
					fileStream.Write(bytes, offset, Math.Min(this._bufferSize, bytes.Length - offset));
				}
			}
			return true;
		}
		catch (Exception e)
		{
			FileHelper.DeleteFile(this._pathToSave);
			this.Fail(Error.File, e.Message);
			return false;
		}
	}

	private void Fail(Error error, string message)
	{
		this._state = State.Error;
		this._error = error;
		Debug.LogWarning("[HTTPDownloader] " + this._url + ": " + message);
	}

	/// <summary>
	/// Reads the code from a status line such as "HTTP/1.1 404 Not Found".
	/// </summary>
	private static int GetStatusCode(Dictionary<string, string> headers)
	{
		string status;
		int code = 0;
		if (headers != null && headers.TryGetValue("STATUS", out status) && status != null)
		{
			string[] parts = status.Split(' ');
			if (parts.Length > 1)
			{
				int.TryParse(parts[1], out code);
			}
		}
		return code;
	}

	private static int GetContentLength(Dictionary<string, string> headers)
	{
		string length;
		int result;
		if (headers != null && headers.TryGetValue("CONTENT-LENGTH", out length) && int.TryParse(length, out result))
		{
			return result;
		}
		return -1;
	}
}
