
/// <summary>
/// Holds a video's file path and its subtitle path, both starting empty.
/// </summary>
public class VideoAndSubtitlePath {
	public string VideoPath = string.Empty;
	public string SubtitlePath = string.Empty;
}
