/*
 * Plain data types describe badge states for wagons and their videos. BadgeInfo converts its wagon
 * array to and from a MiniJSON object holding a "wagons" list, where each wagon has an id and a
 * "videos" list of id and state. Enum values are written as their integers, so their numeric
 * assignments are the stored format.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

namespace Syvelix.BravaVo {
    public class WagonBadgeInfo {
        public string id;
        public VideoBadgeInfo[] videos;

        public enum FlagState {
            New = 0,
            Ready = 1,
            ReadyAndNew = 2,
            None = 3
        }

    }

    public class VideoBadgeInfo {
        public enum BadgeState {
            New = 0,
            Ready = 1,
            None = 2
        }

        public string id;
        public BadgeState state;
    }

    public class GroupBadgeInfo {
        public enum BadgeState {
          New = 0,
          Ready = 1,
          ReadyAndNew = 2,
          AllNew = 3,
          None = 4
        }
    }

    public class BadgeInfo {
        public WagonBadgeInfo[] wagons;

        public string ToJson() {
            Dictionary<string, System.Object> result = new Dictionary<string, System.Object>();
            List<Dictionary<string, System.Object>> jsonWagons = new List<Dictionary<string, System.Object>>();
            foreach (WagonBadgeInfo wagon in wagons) {
                Dictionary<string, System.Object> jsonWagon = new Dictionary<string, System.Object>();
                jsonWagon["id"] = wagon.id;
                List<Dictionary<string, System.Object>> jsonVideos = new List<Dictionary<string, System.Object>>();
                foreach (VideoBadgeInfo video in wagon.videos) {
                    Dictionary<string, System.Object> jsonVideo = new Dictionary<string, System.Object>();
                    jsonVideo["id"] = video.id;
                    // Stored as Int64 because MiniJSON parses integers as long, which FromJson
                    // unboxes; for example, Ready is written as 1 and read back as Ready.
                    jsonVideo["state"] = (Int64)(Int32)video.state;
                    jsonVideos.Add(jsonVideo);
                }
                jsonWagon["videos"] = jsonVideos;
                jsonWagons.Add(jsonWagon);
            }

            result["wagons"] = jsonWagons;

            return Json.Serialize(result);
        }

        /// <summary>
        /// The root must be a JSON object. Without a "wagons" key, wagons stays null. A wagon
        /// missing "id" or "videos", or a video missing "id" or "state", makes the indexer throw.
        /// </summary>
        public static BadgeInfo FromJson(string json) {
            BadgeInfo result = new BadgeInfo();
            Dictionary<string, System.Object> jsonResult = Json.Deserialize(json) as Dictionary<string, System.Object>;

            if(jsonResult.ContainsKey("wagons")) {
                List<System.Object> jsonWagons = jsonResult["wagons"] as List<System.Object>;
                result.wagons = new WagonBadgeInfo[jsonWagons.Count];
                for(int i = 0; i < jsonWagons.Count; i++) {
                    Dictionary<string, System.Object> jsonWagon = jsonWagons[i] as Dictionary<string, System.Object>;
                    WagonBadgeInfo wagon = new WagonBadgeInfo();
                    // The as cast gives null for an id that is not a string.
                    wagon.id = jsonWagon["id"] as String;
                    List<System.Object> jsonVideos = jsonWagon["videos"] as List<System.Object>;
                    wagon.videos = new VideoBadgeInfo[jsonVideos.Count];
                    for(int j = 0; j < jsonVideos.Count; j++) {
                        Dictionary<string, System.Object> jsonVideo = jsonVideos[j] as Dictionary<string, System.Object>;
                        VideoBadgeInfo video = new VideoBadgeInfo();
                        video.id = jsonVideo["id"] as String;
                        // Unboxing needs a boxed long, so a state written as a decimal such as 1.0
                        // throws instead of converting.
                        Int64 state = (Int64) jsonVideo["state"];
                        video.state = (VideoBadgeInfo.BadgeState) (Int32) state;
                        wagon.videos[j] = video;
                    }

                    result.wagons[i] = wagon;
                }
            }

            return result;
        }
    }
}
