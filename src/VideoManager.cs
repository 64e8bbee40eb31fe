using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using Syvelix.BravaVo;

public class VideoManager : MonoBehaviour {

    public enum VideoState {
        Empty,
        Downloading,
        Downloaded,
        None
    }

    public class VideoStatus {

        private string _videoId;
        private VideoState _state;
        private float _progress;
        private VideoBadgeInfo.BadgeState _badgeState;

        public string VideoId {
            get {
                return _videoId;
            }
            set {
                _videoId = value;
            }
        }

        public VideoState State {
            get {
                return _state;
            }
            set {
                _state = value;
            }
        }

        public float Progress {
            get {
                return _progress;
            }
            set {
                _progress = value;
            }
        }

        public VideoBadgeInfo.BadgeState BadgeState {
            get {
                return _badgeState;
            }

            set {
                _badgeState = value;
            }
        } 

    }

    public class VideosInfoRandom
    {
        public VideoData.Url videoInfo;
        public string characterId;
        public VideoResponse videoResponse;
        public int videoIndex;
        public bool isStream;
    }

    public class PlaybackVideoData {
        public PlaybackVideoData(string characterId, VideoData videoData, bool isStream) {
            CharacterId = characterId;
            VideoId = videoData.id;
            Url = videoData.GetCurrentQualityURL().url;
            Path = GetVideoPath(characterId, videoData.id, videoData.IsEncrypted());
            HasSubtitle = videoData.GetCurrentQualityURL().hasSubtitle;
            VideoType = ScenarioManager.Instance.IsVideoFree(videoData.id) ? "Free" : "Paid";
            VideoName = videoData.name;
            IsStream = isStream;
            int days = BadgeManager.DaysFromNow(videoData.publishDate);
            IsNewVideo = days < 7;
        }

        public PlaybackVideoData(VideosInfoRandom videoData, int videoIndex, string videoPath, bool isStream) {
            CharacterId = videoData.characterId;
            VideoId = videoData.videoResponse.data.videos[videoIndex].id;
            Url = videoData.videoInfo.url;
            Path = videoPath;
            HasSubtitle = videoData.videoInfo.hasSubtitle;
            VideoType = ScenarioManager.Instance.IsVideoFree(VideoId) ? "Free" : "Paid";
            VideoName = videoData.videoResponse.data.videos[videoIndex].name;
            IsStream = isStream;
            int days = BadgeManager.DaysFromNow(videoData.videoResponse.data.videos[videoIndex].publishDate);
            IsNewVideo = days < 7;
        }

        public string CharacterId { get; private set; }
        public string VideoId { get; private set; }
        public string Url { get; private set; }
        public string Path { get; private set; }
        public bool HasSubtitle { get; private set; }
        public bool IsStream { get; private set; }
        public string VideoType { get; private set; }
        public string VideoName { get; private set; }
        public bool IsNewVideo { get; private set; }
    }

    private const string VideoFolder = "Videos";
    private const int MEGA_BYTES_FOR_STREAM = 1000;
    public const string encrpytedVideoExtension = ".enc";
    public const string unencrpytedVideoExtension = ".mp4";
    public const string subTitleExtension = ".srt";

    private const string _streamVideoKey = "STREAM_VIDEOS";
    private const string _download3GKey = "DOWNLOAD_3_G";
    private const int MaximumVideoDownloadAllowed = 3;

    private bool _streamVideos = true;
    private bool _download3G = true;

    public bool StreamVideos {
        get {
            return _streamVideos;
        }
        set {
            _streamVideos = value;
            PlayerPrefs.SetInt(_streamVideoKey, _streamVideos ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public bool Download3G {
        get {
            return _download3G;
        }
        set {
            _download3G = value;
            PlayerPrefs.SetInt(_download3GKey, _download3G ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public bool VideoManagerReady {
        get {
            return _videoManagerReady;
        }
        set {
            _videoManagerReady = value;
        }
    }

    private static VideoManager _instance;

    private string _videoSource;

    public static bool loadingVideo = false;

    public bool stopedVideo = true;

    public float downloadPercentage = 0;
    private string videoFile;
    private string videoFolder;

    public static VideoManager Instance {
        get {
            if (_instance == null) {
                _instance = (VideoManager)FindObjectOfType(typeof(VideoManager));

                if (_instance == null) {
                    Debug.LogWarning("VideoManager: Something is realy wrong here!");
                }
            }

            return _instance;
        }
    }

    private List<PlaybackVideoData> _pbVideosData = new List<PlaybackVideoData>();
    private Dictionary<string, Dictionary<string, VideoStatus>> _videos = new Dictionary<string, Dictionary<string, VideoStatus>>();
    private Dictionary<string, Dictionary<string, VideoStatus>> _videosCopy = new Dictionary<string, Dictionary<string, VideoStatus>>();
    public static bool playingVideo = false;
    private static AndroidJavaObject activityInstance;
    private void Awake () {
        _instance = this;
        DontDestroyOnLoad(this);        
        InitNotificationSystem();
        _streamVideos = PlayerPrefs.GetInt(_streamVideoKey, PlatformUtils.GetFreeMBSpace() > MEGA_BYTES_FOR_STREAM ? 0 : 1) == 0 ? false : true;
        _download3G = PlayerPrefs.GetInt(_download3GKey, 0) == 0 ? false : true;

    }

    public bool canRun = false;
    public bool checkUi = false;
    public bool checking = false;

    private void Update()
    {
    }

    private Dictionary<string, Action<int>> _videoStateNotifications;
    public void InitNotificationSystem()
    {
        _videoStateNotifications = new Dictionary<string, Action<int>>();
    }

    public void SubscribeVideoSatausNotification(string collectionId, Action<int> notificationCallback)
    {
        Action<int> callbacks;
        _videoStateNotifications.TryGetValue(collectionId, out callbacks);
        _videoStateNotifications[collectionId] = callbacks + notificationCallback;
    }

    public void UnsubscribeVideoSatausNotification(string collectionId, Action<int> notificationCallback)
    {
        Action<int> callbacks;
        _videoStateNotifications.TryGetValue(collectionId, out callbacks);
        _videoStateNotifications[collectionId] = callbacks - notificationCallback;
    }

    private static string GetVideoPath(string characterId, string videoId, bool videoEncrypted)
    {
        string folder = "/" + VideoFolder + "/" + characterId.Replace(" ", string.Empty);
        string extension = videoEncrypted ? encrpytedVideoExtension : unencrpytedVideoExtension;
        return Application.persistentDataPath + folder + "/" + videoId + extension;
    }

    private static string GetCharacterVideoFolder(string characterId)
    {
        string folder = "/" + VideoFolder + "/" + characterId.Replace(" ", string.Empty);
        return Application.persistentDataPath + folder + "/";
    }

    private int _numberOfDownloadingVideos = 0;
    private int _startIndex;
    private bool _playVideoClicked = false;
    private bool _videoManagerReady = false;
    private int _freeVideos = 0;

    public void AddCharacterVideos(string characterId)
    {
        VideoResponse videoResponse = WagonVideoDataProvider.Instance.GetVideoResponseById(characterId);

        if (videoResponse != null)
        {
            BadgeManager.AddWagon(videoResponse);

            _videos[characterId] = new Dictionary<string, VideoStatus>();

            foreach (VideoData videoData in videoResponse.data.videos)
            {
                VideoStatus videoStatus = new VideoStatus();
                videoStatus.BadgeState = BadgeManager.GetVideoState(characterId, videoData.id);
                string filePath = GetVideoPath(characterId, videoData.id, videoData.IsEncrypted());

                if (File.Exists(filePath))
                {
                    videoStatus.State = VideoState.Downloaded;
                }
                else
                {
                    videoStatus.State = VideoState.Empty;
                }

                videoStatus.VideoId = videoData.id;

                if (ScenarioManager.Instance.IsVideoFree(videoStatus.VideoId))
                {
                    _freeVideos++;
                }

                _videos[characterId][videoData.id] = videoStatus;
            }

            string CharacterFolder = GetCharacterVideoFolder(characterId);

            if (!Directory.Exists(CharacterFolder))
            {
                Directory.CreateDirectory(CharacterFolder);
            }
        }
        else
        {
            Debug.Log("Download problem: no video response for " + characterId);
        }
    }

    private IEnumerator hideUi()
    {      

        yield return null;
    }

    public VideoState GetVideoStateById(string collectionId, string videoId) {
        if (_videos.ContainsKey(collectionId) && _videos[collectionId].ContainsKey(videoId)) {
            return _videos[collectionId][videoId].State;
        }

        return VideoState.None;
    }

    public VideoBadgeInfo.BadgeState GetVideoBadgeStateById(string collectionId, string videoId)
    {
        if (_videos.ContainsKey(collectionId) && _videos[collectionId].ContainsKey(videoId))
        {
            return _videos[collectionId][videoId].BadgeState;
        }

        return VideoBadgeInfo.BadgeState.None;
    }

    public GroupBadgeInfo.BadgeState GetGroupBadgeState(VideoResponse videoResponse)
    {
        int newVideos = 0;
        int downloadedVideos = 0;

        if (videoResponse != null && videoResponse.isReady())
        {
            foreach (VideoData videoData in videoResponse.data.videos)
            {
                VideoBadgeInfo.BadgeState videoBadge = this.GetVideoBadgeStateById(videoResponse.data.id, videoData.id);
                switch (videoBadge)
                {
                    case VideoBadgeInfo.BadgeState.New:
                        {
                            newVideos++;

                            break;
                        }
                    case VideoBadgeInfo.BadgeState.Ready:
                        {

                            downloadedVideos++;

                            break;
                        }
                }
            }

            if (videoResponse.data.videos.Length == newVideos)
            {
                return GroupBadgeInfo.BadgeState.AllNew;
            }

            if (newVideos > 0 && downloadedVideos > 0)
            {
                return GroupBadgeInfo.BadgeState.ReadyAndNew;
            }

            if (newVideos > 0)
            {
                return GroupBadgeInfo.BadgeState.New;
            }

            if (downloadedVideos > 0)
            {
                return GroupBadgeInfo.BadgeState.Ready;
            }

            return GroupBadgeInfo.BadgeState.None;
        }


        return GroupBadgeInfo.BadgeState.None;
    }


    public void ResetVideoBadgeState()
    {
        if (_videos != null)
        {
            foreach (String videoResponseId in _videos.Keys)
            {
                foreach (VideoStatus videoStatus in _videos[videoResponseId].Values)
                {
                    if (videoStatus.BadgeState == VideoBadgeInfo.BadgeState.Ready)
                    {
                        videoStatus.BadgeState = VideoBadgeInfo.BadgeState.None;
                    }
                }
            }
        }
    }

    public float GetVideoDownloadProgress(string characterId, VideoData videoData)
    {
        if (_videos.ContainsKey(characterId) && _videos[characterId].ContainsKey(videoData.id))
        {
            return _videos[characterId][videoData.id].Progress;
        }

        return 0;
    }

    public void PlayOrDownloadVideo(VideoCollection videoCollection, int videoIndex)
    {		
      	if(StreamVideos)
        {
            Debug.Log("entered stream video via dl or play");
            StreamVideo(videoCollection, videoIndex);
        }
      	else
        {
        	StartCoroutine(DownloadVideo(videoCollection, videoIndex));            
        }    	
    }

    private bool IsVideoDownloaded(VideoCollection videoCollection, int videoIndex)
    {
        VideoData videoData = videoCollection.videos[videoIndex];
        VideoStatus status = _videos[videoCollection.id][videoData.id];

        return status.State == VideoState.Downloaded;
    }

    private IEnumerator DownloadVideo(VideoCollection videoCollection, int videoIndex)
    {
        bool error = false;

        if (videoCollection != null)
        {

            if (_videos.ContainsKey(videoCollection.id))
            {
                VideoData videoData = videoCollection.videos[videoIndex];
                string videoPath = GetVideoPath(videoCollection.id, videoData.id, videoData.IsEncrypted());
                VideoStatus status = _videos[videoCollection.id][videoData.id];

                if (status.State == VideoState.Downloaded)
                {
                    loadingVideo = false;

                    List<PlaybackVideoData> pbVideosData = new List<PlaybackVideoData>();

                    int videoIndexInList = 0;

                    for (int i = 0; i < videoCollection.videos.Length; i++)
                    {
                        VideoData otherVideo = videoCollection.videos[i];

                        if (!IsVideoAvailable(otherVideo))
                        {
                            continue;
                        }

                        if (_videos[videoCollection.id][otherVideo.id].State == VideoState.Downloaded)
                        {
                            if (i == videoIndex)
                            {
                                videoIndexInList = pbVideosData.Count;
                            }

                            PlaybackVideoData pbVideoData = new PlaybackVideoData(videoCollection.id, otherVideo, false);

                            pbVideosData.Add(pbVideoData);
                        }
                    }

					AnalyticsManager.Instance.WatchedCharacter();
                    Play(pbVideosData, videoIndexInList, "car", "Confirm");  

                    _videos[videoCollection.id][videoData.id].BadgeState = VideoBadgeInfo.BadgeState.None;
                    BadgeManager.SetVideoState(videoCollection.id, videoData.id, VideoBadgeInfo.BadgeState.None);
                }
                else
                {
                    if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork &&
                        !_download3G)
                    {
                        WindowsManager.Instance.ShowInformationPopup(LocationProvider.Instance.GetString("NoDataProviderEnabledText"),
                                                                     1.0f,
                                                                     true);
                    }
                    else
                    {
                        if (_numberOfDownloadingVideos >= MaximumVideoDownloadAllowed)
                        {
                            AudioManager.Instance.PlayIfUnique("LupiSpeak03");
                            yield break;
                        }

                        if (!PlatformUtils.HasSufficientMemory(20, 100))
                        {
                            WindowsManager.Instance.ShowInformationPopup(LocationProvider.Instance.GetString("LowMemoryMessageKey"), 10.0f);
                            yield break;
                        }
                        if (DownloadingVideo(videoCollection))
                        {
                            AudioManager.Instance.PlayIfUnique("LupiSpeak02");
                        }
                        else
                        {
                            AudioManager.Instance.PlayIfUnique("LupiSpeak01");
                        }

                        if(AudioManager.Instance != null)
                        {
                            AudioManager.Instance.Play("Select", false);
                        }
                        status.State = VideoState.Downloading;
                        status.Progress = 0.0f;
                        _numberOfDownloadingVideos++;
                        WagonManager.Instance.UpdateVideoStates();


                        AnalyticsManager.Instance.LogEvent("download_video_begins", 
                                                           MixpanelTool.BuildDownloadVideoBeginsEvent(videoCollection.id, 
                                                                                                      SubscriptionManager.Instance.CurrentSubscriptionType.ToString(), 
                                                                                                      videoIndex, 
                                                                                                      videoCollection.videos[videoIndex].id,
                                                                                                      videoCollection.videos[videoIndex].name,
                                                                                                      videoCollection.videos[videoIndex].duration,
                                                                                                      status.BadgeState == VideoBadgeInfo.BadgeState.New));

                        System.DateTime timeBeforeDownload = System.DateTime.Now;

                        int totalVideoSize = 0;
                        VideoData.Url videoURL = videoCollection.videos[videoIndex].GetCurrentQualityURL();      
						#if UNITY_IOS						
						yield return StartCoroutine(DownloadManager.Instance.DownloadVideoAndSubtitles(videoURL, videoPath, status, (value)=> { totalVideoSize = value; }, videoCollection.id));						
						#else					
						yield return StartCoroutine(DownloadManager.Instance.DownloadVideoAndSubtitles(videoURL, videoPath, status, (value)=> { totalVideoSize = value; }));						
						#endif				
                        totalVideoSize /= 1024;

                        System.DateTime timeAfterDownload = System.DateTime.Now;

                        System.TimeSpan timeTookToDownload = timeAfterDownload - timeBeforeDownload;

                        _numberOfDownloadingVideos--;

                        if(status.State == VideoState.Empty)
                        {
                            error = true;
                        }

                        if (status.State == VideoState.Downloaded)
                        {
                            AnalyticsManager.Instance.LogEvent("download_video_ends", 
                                                               MixpanelTool.BuildDownloadVideoEndsEvent(videoCollection.id, 
                                                                                                        SubscriptionManager.Instance.CurrentSubscriptionType.ToString(), 
                                                                                                        (int)timeTookToDownload.TotalSeconds, 
                                                                                                        videoCollection.videos[videoIndex].id,
                                                                                                        videoCollection.videos[videoIndex].name,
                                                                                                        totalVideoSize,
																										status.BadgeState == VideoBadgeInfo.BadgeState.New));

                            _videos[videoCollection.id][videoData.id].BadgeState = VideoBadgeInfo.BadgeState.Ready;
                            BadgeManager.SetVideoState(videoCollection.id, videoData.id, VideoBadgeInfo.BadgeState.Ready);
                            while (!WorldManager.DragReleased)
                            {

                                yield return null;
                            }
                            RandomTvButton randomTvButton = RandomTvButton.Instance;
                            if (randomTvButton != null)
                            {
                                randomTvButton.Enable();
                            }
                        }
						
                    }
                }
            }
        }
        else 
        {
            error = true;
            Debug.Log("Error: could not download video - " + (videoCollection != null ? videoCollection.id : "null") + "not found!");
        }

        if (error)
        {
            AudioManager.Instance.Stop("LupiSpeak01");
            AudioManager.Instance.Stop("LupiSpeak02");
            AudioManager.Instance.PlayIfDifferent("LupiSpeak04");
        }
    }

    private void StreamVideo(VideoCollection videoCollection, int videoIndex)
    {
        bool error = false;
        bool isConnected = PlatformUtils.IsConnected();

        if (videoCollection != null)
        {
            if (_videos.ContainsKey(videoCollection.id))
            {

                List<PlaybackVideoData> pbVideosData = new List<PlaybackVideoData>();

                int videoIndexInList = 0;

                bool validatedVideo = true;

                for (int i = 0; i < videoCollection.videos.Length; i++)
                {
                    VideoData video = videoCollection.videos[i];

                    if (!IsVideoAvailable(video))
                    {
                        continue;
                    }

                    if (i == videoIndex && !isConnected &&  _videos[videoCollection.id][video.id].State != VideoState.Downloaded)
                    {
                        validatedVideo = false;

                        break;
                    }

                    if (_videos[videoCollection.id][video.id].State != VideoState.Downloaded)
                    {
                        if (isConnected)
                        {
                            PlaybackVideoData pbVideoData = new PlaybackVideoData(videoCollection.id, video, true);
                            pbVideosData.Add(pbVideoData);
                        }
                    }
                    else
                    {
                        PlaybackVideoData pbVideoData = new PlaybackVideoData(videoCollection.id, video, false);
                        pbVideosData.Add(pbVideoData);
                    }
                    if (i == videoIndex)
                    {
                        videoIndexInList = pbVideosData.Count-1;
                    }
                }

                if (pbVideosData.Count <= 0 || !validatedVideo)
                {
                    AudioManager.Instance.PlayIfUnique("LupiSpeak09");
                }
                else
                {
                    AnalyticsManager.Instance.WatchedCharacter();
                    Play(pbVideosData, videoIndexInList, "car", "Confirm");
                }
            }
        }
        else 
        {
            error = true;
            Debug.Log("Error: could not stream video - " + (videoCollection != null ? videoCollection.id : "null") + "not found!");
        }

        if (error)
        {
            AudioManager.Instance.Stop("LupiSpeak01");
            AudioManager.Instance.Stop("LupiSpeak02");
            AudioManager.Instance.PlayIfDifferent("LupiSpeak04");
        }
    }

    public void EraseAllVideos()
    {
        DownloadManager.Instance.StopAllContentDownloads();
        foreach (string characterId in _videos.Keys)
        {
            EraseAllVideos(characterId);
        }
    }

    public int GetNumberOfVideos()
    {
        return _videos.Count;
    }

    public int GetNumberOfFreeVideos()
    {
        return _freeVideos;
    }

    public void EraseAllVideos(string characterId)
    {
        EraseAllVideos(characterId, _videos);
    }

    private void EraseAllVideos(string characterId, Dictionary<string, Dictionary<string, VideoStatus>> videos)
    {
        EraseCharacterVideoFolder(characterId, videos);
    }

    private void EraseCharacterVideoFolder(string characterId, Dictionary<string, Dictionary<string, VideoStatus>> videos)
    {
        string characterVideoFolder = GetCharacterVideoFolder(characterId);

        if (DownloadManager.Instance.EraseFolder(characterVideoFolder))
        {
            foreach (VideoStatus videoStatus in videos[characterId].Values)
            {
                videoStatus.State = VideoState.Empty;
            }
        }
    }
               
	private void EraseVideo(string characterId, string videoId, Dictionary<string, Dictionary<string, VideoStatus>> videos, bool videoCrypt)
    {
        if (videos != null && videos.ContainsKey(characterId) && videos[characterId].ContainsKey(videoId))
        {
            VideoStatus videoStatus = videos[characterId][videoId];

            if (videoStatus.State == VideoState.Downloaded)
            {
                string filePath = GetVideoPath(characterId, videoId, videoCrypt);
                try
                {
                    File.Delete(filePath);
                    videoStatus.State = VideoState.Empty;
                }
                catch (Exception)
                {
                    Debug.LogWarning("Could not delete the file: " + filePath);
                }
            }
        }
        else
        {
            Debug.LogWarning("Element not found in data: " + videoId+" ("+characterId+")");
        }
    }

    public void MakeVideoListCopy()
    {
        _videosCopy.Clear();
        foreach (string characterId in _videos.Keys)
        {
            _videosCopy[characterId] = new Dictionary<string, VideoStatus>();
            foreach (string videoId in _videos[characterId].Keys)
            {
                _videosCopy[characterId][videoId] = _videos[characterId][videoId];
            }
        }
    }

    public void ClearVideoList()
    {
        _videos.Clear();
        _freeVideos = 0;
    }

    public void EraseVideosFromRemovedCharacters()
    {
        foreach (string characterId in _videosCopy.Keys)
        {
            if (!_videos.ContainsKey(characterId))
            {
                EraseAllVideos(characterId, _videosCopy);
            }
        }
    }

    public void EraseVideosRemovedFromCharacters()
    {
        foreach (string characterId in _videosCopy.Keys)
        {
            if (_videos.ContainsKey(characterId))
            {
                foreach (string videoId in _videosCopy[characterId].Keys)
                {
                    if (!_videos[characterId].ContainsKey(videoId))
                    {
                        EraseVideo(characterId, videoId, _videosCopy, File.Exists(GetVideoPath(characterId, videoId, true)));
                    }
                }
            }
        }
    }

    public bool IsVideoAvailableForStream(VideoData video)
    {
        if (_streamVideos && (IsVideoAvailable(video)|| SubscriptionManager.Instance.CurrentSubscriptionType != SubscriptionManager.SubscriptionType.None))
        {            
            return true;
        }
        return false;
    }

    public void GetVideosInfoRandom(Action<List<VideosInfoRandom>> OnFinished)
    {
        List<VideosInfoRandom> videosList = new List<VideosInfoRandom>();

        bool isConnected = PlatformUtils.IsConnected();
        foreach (string characterId in _videos.Keys)
        {
            VideoResponse videoResponse = WagonVideoDataProvider.Instance.GetVideoResponseById(characterId);
            VideoCollection videoCollection = videoResponse.data;
            for (int videoIndex = 0; videoIndex < videoCollection.videos.Length; videoIndex++)
            {
                VideoData video = videoResponse.data.videos[videoIndex];
                if (IsVideoAvailable(video) || IsVideoAvailableForStream(video))
                {
                    bool canAddVideo = _streamVideos && isConnected;
                    if (_videos[characterId][video.id].State == VideoState.Downloaded || canAddVideo)
                    {
                        VideosInfoRandom videoInfo = new VideosInfoRandom();
                        videoInfo.videoInfo = video.GetCurrentQualityURL();
                        videoInfo.characterId = characterId;
                        videoInfo.videoResponse = videoResponse;
                        videoInfo.videoIndex = videoIndex;
                        videoInfo.isStream = _videos[characterId][video.id].State != VideoState.Downloaded;
                        videosList.Add(videoInfo);
                    }
                }
            }
        }
        videosList.Shuffle();
        OnFinished(videosList);
    }

    public bool IsVideoAvailable(VideoData video)
    {
        if(video == null)
        {
            return false;
        }

        if(SubscriptionManager.Instance.Subscribed)
        {
            return true;
        }

        return !string.Equals(video.accountType, "premium") || ScenarioManager.Instance.IsVideoFree(video.id);
    }

    public int GetAvailableVideosCount()
    {
        List<VideoAndSubtitlePath> videosList = new List<VideoAndSubtitlePath>();
        bool isConnected = PlatformUtils.IsConnected();

        foreach (string characterId in _videos.Keys)
        {
            VideoResponse videoResponse = WagonVideoDataProvider.Instance.GetVideoResponseById(characterId);
            VideoCollection videoCollection = videoResponse.data;
            for (int videoIndex = 0; videoIndex < videoCollection.videos.Length; videoIndex++)
            {
                VideoData video = videoCollection.videos[videoIndex];
                if (IsVideoAvailable(video) || IsVideoAvailableForStream(video))
                {
                    if (_videos[characterId][video.id].State == VideoState.Downloaded || (_streamVideos && isConnected))
                    {
                        VideoAndSubtitlePath videoInfo = new VideoAndSubtitlePath();
                        if (_videos[characterId][video.id].State == VideoState.Downloaded)
                        {
                            videoInfo.VideoPath = GetVideoPath(characterId, video.id, video.IsEncrypted());
                        }
                        videoInfo.SubtitlePath = GetVideoPath(characterId, video.id, video.IsEncrypted());
                        videosList.Add(videoInfo);
                    }
                }
            }
        }

        return videosList.Count;
    }

    public bool HasAvailableVideos()
    {
        return GetAvailableVideosCount() > 0;
    }

    public void PlayRandom()
    {

        List<VideosInfoRandom> videosList = null;
        Instance.GetVideosInfoRandom((value)=>videosList=value);

        List<PlaybackVideoData> pbVideosData = new List<PlaybackVideoData>();
        int maxRandomVideo = 0;
        foreach (VideosInfoRandom videoInfo in videosList)
        {
            if (maxRandomVideo < 50)
            {
                int videoIndex = videoInfo.videoIndex;
                string videoPath = GetVideoPath(videoInfo.characterId, videoInfo.videoResponse.data.videos[videoIndex].id, videoInfo.videoResponse.data.videos[videoIndex].IsEncrypted());
                PlaybackVideoData pbVideoData = new PlaybackVideoData(videoInfo, videoIndex, videoPath, videoInfo.isStream);
                pbVideosData.Add(pbVideoData);
            }
            else
            {
                break;
            }
            maxRandomVideo++;
        }

        if (pbVideosData.Count > 0)
        {
            Play(pbVideosData, 0, "tv", "ClickTv");
        }
        else
        {
            AudioManager.Instance.PlayIfUnique("LupiSpeak09");
        }
    }
       
    private void Play(List<PlaybackVideoData> pbVideosData,
                      int startIndex,
                      string videoSource,
                      string audioName)
    {
        if (!_playVideoClicked)
        {
            _videoSource = videoSource;
            _playVideoClicked = true;
            _pbVideosData = pbVideosData;
            _startIndex = startIndex;

            if (AudioManager.Instance != null &&
                AudioManager.Instance.GetAudioDataById(audioName) != null)
            {
                AudioManager.Instance.Play(audioName, PlayCallback);
            }
            else
            {
                PlayVideo();
            }
        }
    }

    private void PlayCallback(string id)
    {
        PlayVideo();
    }

    private void PlayVideo()
    {
        SceneManager.Instance.LogAppNavigation(SceneData.SceneCategory.VideoPlayer);
        _playVideoClicked = false;
        if (_pbVideosData != null && _pbVideosData.Count > 0)
        {
            int autoRepeat = PlayerPrefs.GetInt("auto_repeat",0);
            int babyMode = PlayerPrefs.GetInt("baby_mode",0);

            using(AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject activityInstance = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
                SceneManager.Instance.DontReturnToWorld = true;

                for (int i = 0; i < _pbVideosData.Count; i++)
                {
                    activityInstance.Call("addVideoToPlayList", _pbVideosData[i].CharacterId,
                                                                _pbVideosData[i].VideoId,
                                                                _pbVideosData[i].VideoName,
                                                                _pbVideosData[i].Url,
                                                                _pbVideosData[i].Path,
                                                                _pbVideosData[i].HasSubtitle,
                                                                _pbVideosData[i].IsStream,
                                                                _pbVideosData[i].IsNewVideo,
                                                                _pbVideosData[i].VideoType,
                                                                _videoSource);
                }
                activityInstance.Call("playVideo", autoRepeat, babyMode,_startIndex);
            }
        }
    }

    private IEnumerator waitAndOpenVideoScreen()
    {
        yield return new WaitForSeconds(0.5f);
        using(AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            activityInstance = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            activityInstance.Call("setVideoScreenNormal");
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {

        if( pauseStatus == true )
        {
            playingVideo = true;
        }
        else
        {
            playingVideo = false;
        }
    }

    bool DownloadingVideo(VideoCollection videoCollection)
    {
        for (int videoIndex = 0; videoIndex < videoCollection.videos.Length; videoIndex++)
        {
            VideoData video = videoCollection.videos[videoIndex];

            if (_videos[videoCollection.id][video.id].State == VideoState.Downloading)
            {
                return true;
            }
        }
        return false;
    }

}
