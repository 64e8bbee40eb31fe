/*
 * Builds the list of video groups shown for one character group, with one VideoGroup per
 * CharacterList entry holding its id, banner and video ids, plus the group's image. Copy takes
 * over another response's references.
 */
namespace Syvelix.BravaVo {
public class VideoGroupResponse
    {
        public VideoGroupResponse()
        {
            groups = null;
        }
        
        public VideoGroup[] groups { get; set; }
        public string imageUrl { get; set; }

        public void Copy(VideoGroupResponse response)
        {
            // Assigns references, so both responses share the same groups array.
            groups = response.groups;
            imageUrl = response.imageUrl;
        }
        
        public static VideoGroupResponse FromVideoResponse(VideoResponse videoResponse, CharacterGroupData groupData)
        {
            VideoGroupResponse groupResponse = new VideoGroupResponse();
            // groupData.characterArray must be non-null, since its Length sizes the result.
            groupResponse.groups = new VideoGroup[groupData.characterArray.Length];
            groupResponse.imageUrl = groupData.imageUrl;
            
            for (int i = 0; i < groupResponse.groups.Length; i++)
            {
                groupResponse.groups[i] = new VideoGroup();
                
                // A null character entry still produces a VideoGroup, with null id, banner and
                // video list.
                if (groupData.characterArray[i] != null)
                {
                    groupResponse.groups[i].id = groupData.characterArray[i].id;
                    groupResponse.groups[i].bannerImageUrl = groupData.characterArray[i].bannerImageUrl;
                    groupResponse.groups[i].videoList = groupData.characterArray[i].videoList;
                }
            }
            return groupResponse;
        }
        
        public class VideoGroup
        {
            public VideoGroup()
            {
            }

            public string[] videoList { get; set; }
            public string id { get; set; }
            public string bannerImageUrl { get; set; }
        }
    }
}
