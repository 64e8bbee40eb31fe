/*
 * Holds one group's id and three URLs as read-only strings, plus a video array exposed through
 * Collection.
 */
using UnityEngine;

public class VideoWagon
{
    private readonly string _id;
    private readonly string _thumbURL;
    private readonly string _bannerURL;
    private readonly string _collectionURL;
    private VideoBox[] _collection;

    /// <summary>
    /// Only code inside this class can call this private constructor.
    /// </summary>
    private VideoWagon( string id, string thumbURL, string bannerURL, string collectionURL )
    {
        _id = id;
        _thumbURL = thumbURL;
        _bannerURL = bannerURL;
        _collectionURL = collectionURL;
        // Starts as an empty array rather than null, so reading Collection right after
        // construction yields no elements instead of null.
        _collection = new VideoBox[0];
    }

    public string ID
    {
        get { return _id; }
    }

    public string ThumbURL
    {
        get { return _thumbURL; }
    }

    public string BannerURL
    {
        get { return _bannerURL; }
    }

    public string CollectionURL
    {
        get { return _collectionURL; }
    }

    public VideoBox[] Collection
    {
        get { return _collection; }
    }
}
