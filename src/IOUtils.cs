using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

public static class IOUtils
{
	/// <summary>
	/// Bytes starting with the gzip magic (1F 8B) are inflated first; the text is read as UTF-8,
	/// a byte order mark dropped.
	/// </summary>
	public static string DecompressJsonIfNeeded(byte[] bytes)
	{
		Stream stream = new MemoryStream(bytes);
		if (bytes.Length >= 2 && bytes[0] == 0x1F && bytes[1] == 0x8B)
		{
			stream = new GZipStream(stream, CompressionMode.Decompress);
		}
		using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true))
		{
			return reader.ReadToEnd();
		}
	}

	/// <summary>
	/// Null, with a warning, when the file is missing.
	/// </summary>
	public static string GetFileContent(string filePath)
	{
		if (!File.Exists(filePath))
		{
			Debug.LogWarning("[IOUtils] File not found: " + filePath);
			return null;
		}
		return File.ReadAllText(filePath, Encoding.UTF8);
	}
}
