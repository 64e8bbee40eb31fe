/*
 * Tracks a badge state (New, Ready or None) for each video, grouped by wagon id in a static
 * dictionary, and saves them as JSON in a file under the persistent data path. ReadBadgeInfo fills
 * the dictionary from that file. AddWagon rebuilds a wagon from a video response while keeping
 * states already known, so it should run after the read. SetVideoState changes one state, rewrites
 * the whole file and raises notifyUpdateWagonFlag. GetWagonState combines video states into a
 * single flag, drawing on sub-groups when WagonVideoDataProvider lists groups for the id.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
    public class BadgeManager
    {
        /// <summary>
        /// Raised after SetVideoState on a known wagon and after every DeleteBadgeInfo call that
        /// does not throw.
        /// </summary>
        public static event Action notifyUpdateWagonFlag;
        /// <summary>
        /// Keyed by wagon id; the values are what Write serializes, so in-memory changes persist
        /// only when Write runs.
        /// </summary>
        private static Dictionary<string, WagonBadgeInfo> _wagons = new Dictionary<string, WagonBadgeInfo>();
        private const string BadgeInfoDirectoryName = "/Data/";
        private const string BadgeInfoFileName = "badge.info";

        /// <summary>
        /// Returns the flag state of a wagon.
        /// </summary>
        public static WagonBadgeInfo.FlagState GetWagonState(string characterId)
        {
            bool isNewState = false;
            bool isReadyState = false;

            // The id must be tracked even in group mode. There, only the videos of the group ids
            // found in the dictionary are checked, not the wagon's own videos; otherwise its own
            // videos are used.
            if (!string.IsNullOrEmpty(characterId) && _wagons.ContainsKey(characterId))
            {
                Dictionary<string, VideoGroupResponse> groups = WagonVideoDataProvider.Instance.VideoGroupResponses;
                if (groups.ContainsKey(characterId))
                {
                    VideoGroupResponse group = groups[characterId];

                    if (group != null && group.groups != null)
                    {
                        foreach (var videoGroup in group.groups)
                        {
                            if (_wagons.ContainsKey(videoGroup.id))
                            {
                                foreach (var videoInfo in _wagons[videoGroup.id].videos)
                                {
                                    isNewState = isNewState || videoInfo.state == VideoBadgeInfo.BadgeState.New;
                                    isReadyState = isReadyState || videoInfo.state == VideoBadgeInfo.BadgeState.Ready;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var videoInfo in _wagons[characterId].videos)
                    {
                        isNewState = isNewState || videoInfo.state == VideoBadgeInfo.BadgeState.New;
                        isReadyState = isReadyState || videoInfo.state == VideoBadgeInfo.BadgeState.Ready;
                    }
                }
               
            }

            // Example: states [Ready, None, New] set both flags and give ReadyAndNew; [None] gives
            // None, as does an unknown id.
            if (isNewState)
            {
                if (isReadyState)
                {
                    return WagonBadgeInfo.FlagState.ReadyAndNew;
                }
                return WagonBadgeInfo.FlagState.New;
            }

            if (isReadyState)
            {
                return WagonBadgeInfo.FlagState.Ready;
            }

            return WagonBadgeInfo.FlagState.None;
        }

        /// <summary>
        /// Check if all videos of the current wagon have the status New 
        /// </summary>
        public static bool AllWagonVideosAreNew(string characterId)
        {
            if (!string.IsNullOrEmpty(characterId) && _wagons.ContainsKey(characterId))
            {
                // A wagon with an empty video array returns true, because no video breaks the
                // rule.
                foreach (VideoBadgeInfo videoInfo in _wagons[characterId].videos)
                {
                    if (videoInfo.state != VideoBadgeInfo.BadgeState.New)
                        return false;
                }

                return true;
            }

            return false;
        }

        public static VideoBadgeInfo.BadgeState GetVideoState(string characterId, string videoId)
        {
            if (_wagons.ContainsKey(characterId))
            {
                foreach (VideoBadgeInfo videoInfo in _wagons[characterId].videos)
                {
                    if (string.Equals(videoInfo.id, videoId))
                    {
                        return videoInfo.state;
                    }
                }
            }

            return VideoBadgeInfo.BadgeState.None;
        }

        public static void SetVideoState(string characterId, string videoId, VideoBadgeInfo.BadgeState state)
        {
            if (_wagons.ContainsKey(characterId))
            {
                foreach (VideoBadgeInfo videoInfo in _wagons[characterId].videos)
                {
                    // Write runs once for each matching video whose state actually changes;
                    // setting the same state causes no write.
                    if (string.Equals(videoInfo.id, videoId) && videoInfo.state != state)
                    {
                        videoInfo.state = state;
                        Write();
                    }
                }

                // Fires even when nothing changed, but only for a wagon that is tracked.
                notifyUpdateWagonFlag.Fire();
            }
        }

        public static void Write()
        {
            var badgeInfo = new BadgeInfo();
            // Snapshots every tracked wagon into an array; the saved order follows dictionary
            // enumeration.
            badgeInfo.wagons = new WagonBadgeInfo[_wagons.Count];
            _wagons.Values.CopyTo(badgeInfo.wagons, 0);
            WriteBadgeInfo(badgeInfo);
        }

        public static void WriteBadgeInfo(BadgeInfo badgeInfo)
        {
            var directoryName = Application.persistentDataPath + BadgeInfoDirectoryName;
            var fileName = directoryName + BadgeInfoFileName;
            var json = badgeInfo.ToJson();

            if (!Directory.Exists(directoryName))
            {
                // Creates the directory on first write; WriteAllText then replaces any earlier
                // file.
                Directory.CreateDirectory(directoryName);
            }

            File.WriteAllText(fileName, json, Encoding.UTF8);
        }

        public static void AddWagon(VideoResponse videoResponse)
        {
            if (videoResponse != null && videoResponse.data != null)
            {
                var characterId = videoResponse.data.id;

                var newWagon = new WagonBadgeInfo();
                newWagon.id = characterId;
                // A null videos array throws here, outside the per-video try, so the whole call
                // fails.
                newWagon.videos = new VideoBadgeInfo[videoResponse.data.videos.Length];

                // Each video is handled inside its own try, so one bad entry keeps a blank
                // VideoBadgeInfo with no badge and the rest still load.
                for (int i = 0; i < videoResponse.data.videos.Length; i++)
                {
                    newWagon.videos[i] = new VideoBadgeInfo();
                    try
                    {
                        string videoId = videoResponse.data.videos[i].id;
                        newWagon.videos[i].id = videoId;

                        long publishDate = videoResponse.data.videos[i].publishDate;
                        // Example: a video published 8 days ago gives 8, which is 7 or more, so a
                        // video not seen before starts as None; one published 6 days and 23 hours
                        // ago gives 6 and starts as New.
                        int dateDiference = DaysFromNow(publishDate);

                        VideoBadgeInfo oldInfo = FindVideoBadgeInfoInWagonBadgeInfo(characterId, videoId);

                        if (oldInfo != null)
                        {
                            // A saved New badge expires after 7 days; Ready and None are kept
                            // whatever the age.
                            if (oldInfo.state == VideoBadgeInfo.BadgeState.New && dateDiference >= 7)
                                newWagon.videos[i].state = VideoBadgeInfo.BadgeState.None;
                            else
                                newWagon.videos[i].state = oldInfo.state;
                        }
                        else
                        {
                            newWagon.videos[i].state = dateDiference >= 7 
                                ? VideoBadgeInfo.BadgeState.None
                                : VideoBadgeInfo.BadgeState.New;
                        }
                    }
                    catch (Exception e)
                    {
                        newWagon.videos[i].state = VideoBadgeInfo.BadgeState.None;
                        Debug.LogWarning("BadgeManager: error " + e.Message);
                    }
                }

                // Replaces any earlier entry, so videos missing from this response drop out of
                // tracking.
                _wagons[characterId] = newWagon;
            }
        }

        private static VideoBadgeInfo FindVideoBadgeInfoInWagonBadgeInfo(string characterId, string videoId)
        {
            if (_wagons.ContainsKey(characterId))
            {
                WagonBadgeInfo wagon = _wagons[characterId];
                if (wagon != null)
                    foreach (var videoInfo in wagon.videos)
                    {
                        if (string.Equals(videoInfo.id, videoId))
                            return videoInfo;
                    }
            }
            return null;
        }

        /// <summary>
        /// The timestamp is read as milliseconds after the epoch and compared against UTC.
        /// TimeSpan.Days truncates, so 6 days and 23 hours gives 6.
        /// </summary>
        public static int DaysFromNow(long unixTimeStamp)
        {
            // Unix timestamp is milliseconds past epoch
            System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);

            // The epoch date has unspecified kind but is compared with UtcNow as if it were UTC; a
            // timestamp in the future gives a negative count and therefore New.
            dtDateTime = dtDateTime.AddMilliseconds(unixTimeStamp);

            TimeSpan difTimeSpan = DateTime.UtcNow - dtDateTime;

            return difTimeSpan.Days;
        }

        public static void ReadBadgeInfo()
        {
            try
            {
                string filePath = Application.persistentDataPath + BadgeInfoDirectoryName + BadgeInfoFileName;

                if (File.Exists(filePath))
                {
                    string json = File.ReadAllText(filePath, Encoding.UTF8);

                    BadgeInfo badgeInfo = BadgeInfo.FromJson(json);

                    if (badgeInfo != null)
                    {
                        foreach (var wagonBadgeInfo in badgeInfo.wagons)
                        {
                            // Add throws on an id that is already tracked, for example after
                            // AddWagon has run; the catch below then stops loading the remaining
                            // wagons.
                            _wagons.Add(wagonBadgeInfo.id, wagonBadgeInfo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("BadgeManager Error: Could not read badge info: " + e.Message);
            }
        }

        public static void DeleteBadgeInfo()
        {
            try
            {
                string filePath = Application.persistentDataPath + BadgeInfoDirectoryName + BadgeInfoFileName;

                if (File.Exists(filePath))
                {
                    // Only when the file existed are Ready states reset to None in memory; New
                    // states are kept. The reset is not written, so the next Write recreates the
                    // file with these values.
                    File.Delete(filePath);
                    foreach (WagonBadgeInfo info in _wagons.Values)
                    {
                        foreach (VideoBadgeInfo videoInfo in info.videos)
                        {
                            if (videoInfo.state == VideoBadgeInfo.BadgeState.Ready)
                            {
                                videoInfo.state = VideoBadgeInfo.BadgeState.None;
                            }
                        }

                    }
                }

                // Fires whether or not a file was found.
                notifyUpdateWagonFlag.Fire();
            }

            catch (Exception e)
            {
                UnityEngine.Debug.Log("BadgeManager Error: Could not delete badge info: " + e.Message);
            }


        }
    }
}
