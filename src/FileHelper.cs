/*
 * Static file helpers used by the download code: deleting, renaming, extension replacement, CRC-32
 * checksums, file size, and folder creation.
 */
using System;
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib.Checksum;

public class FileHelper
{

	public static void DeleteFile(string filePath)
	{
		if (File.Exists(filePath))
		{
			File.Delete(filePath);
		}
	}

	/// <summary>
	/// The target is deleted first, because File.Move throws when the destination already exists.
	/// </summary>
	public static void RenameFile(string filePath, string newFilePath)
	{
		DeleteFile(newFilePath);
		File.Move(filePath, newFilePath);
	}

	public static string ReplaceExtension(string path, string newExtension)
	{
		// Cuts at the last dot, so "dir/v.mp4" with ".srt" gives "dir/v.srt". A path with no dot,
		// or a dot only at index 0, returns an empty string.
		int lastDot = path.LastIndexOf(".");
		if(lastDot > 0)
		{
			return path.Substring(0, lastDot) + newExtension;
		}
		return string.Empty;
	}

	public static string GetFileNameFromURL(string url)
	{
		Uri uri = new Uri(url);
		return Path.GetFileName(uri.AbsolutePath);
	}

	/// <summary>
	/// Reads the file in 4096-byte chunks. A missing file is logged, and the result is the value of
	/// a checksum fed no data.
	/// </summary>
	public static long GenerateCRC32(string filePath)
	{
		Crc32 crc = new Crc32();
		if (File.Exists(filePath))
		{
			using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
			{
				byte[] buffer = new byte[4096];
				int bytesRead;
				while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					crc.Update(new ArraySegment<byte>(buffer, 0, bytesRead));
				}
			}
		}
		else
		{
			Debug.LogError("File not found at " + filePath);
		}
		return crc.Value;
	}

	public static long GetFileSizeInBytes(string filePath)
	{
		// FileInfo.Length throws FileNotFoundException if the file does not exist.
		FileInfo fi = new FileInfo(filePath);
		return fi.Length;
	}

	public static void CheckDirectory(string folder)
	{
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
	}

}
