/*
 * Holds one video's thumbnail and download URLs, name and download status.
 */
using UnityEngine;

public class VideoBox
{
    public enum Status
    {
        Empty,
        Downloading,
        Downloaded,
        None
    }

    private string _thumbURL;
    private string _downloadURL;
    private string _name;
    private Status _status;

}
