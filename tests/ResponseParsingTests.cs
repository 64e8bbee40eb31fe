/*
 * Checks the JSON factory methods of the catalogue, geolocation and video response types against
 * small literal payloads, with no UI or player involved.
 */
using System.Collections.Generic;
using Syvelix.BravaVo;
using Xunit;

public class ResponseParsingTests
{
	[Fact]
	public void CatalogueGivesCharactersAndGroups()
	{
		CharacterResponse response = CharacterResponse.FromJson(
			"{\"success\":true,\"message\":\"ok\",\"data\":{" +
			"\"characters\":[{\"id\":\"c1\",\"version\":3,\"name\":\"One\",\"collectionUrl\":\"http://content.example/c1.json\"},{\"id\":\"c2\"}]," +
			"\"groupOfCharacters\":[{\"name\":\"G\",\"mainCharacter\":\"c1\",\"charactersList\":[{\"id\":\"c2\",\"bannerImageUrl\":\"b\",\"videoList\":[\"v1\"]}]}]}}");

		Assert.True(response.success);
		Assert.Equal(new[] { "c1", "c2" }, response.data.characters.ConvertAll(c => c.id).ToArray());
		// A numeric version is read as the string "3". An entry without collectionUrl gets an
		// empty string rather than null.
		Assert.Equal("3", response.data.characters[0].version);
		Assert.Equal(string.Empty, response.data.characters[1].collectionUrl);
		// Groups are looked up by their main character: "c1" leads group "G" even though only "c2"
		// is listed in it.
		Assert.Equal("G", response.groupCollectionData.GetCharacterGroup("c1").name);
	}

	[Fact]
	public void GeoIpTakesWholeAndFractionalCoordinates()
	{
		GeoIpData data = GeoIpData.FromJson("{\"ip\":\"1.2.3.4\",\"latitude\":40,\"longitude\":-3.5,\"status_code\":200,\"country_code\":\"ES\"}");
		// Both the whole 40 and the fractional -3.5 come out as doubles.
		Assert.Equal(new[] { 40d, -3.5d }, new[] { data.latitude, data.longitude });
		Assert.Equal("ES", data.country_code);
	}

	[Fact]
	public void VideoResponseNeedsDataAndVideosToBeReady()
	{
		// Unparseable text gives a response that is not ready. Valid JSON without data throws
		// KeyNotFoundException, and an empty videos list is still not ready.
		Assert.False(VideoResponse.FromJson("not json").isReady());
		Assert.Throws<KeyNotFoundException>(() => VideoResponse.FromJson("{\"success\":true}"));
		Assert.False(VideoResponse.FromJson("{\"success\":true,\"data\":{\"videos\":[]}}").isReady());

		VideoResponse response = VideoResponse.FromJson(
			"{\"success\":true,\"data\":{\"id\":\"c1\",\"videos\":[{\"id\":\"v1\",\"SVM_AES_PD_URL\":\"\",\"videoDownloadUrl\":\"http://cdn.example/v1.mp4\",\"publishDate\":1700000000000}]}}");
		Assert.True(response.isReady());
		VideoData video = response.data.videos[0];
		// The download URL field parses to an object with url and svm members, and svm is false
		// for this payload.
		Assert.Equal("http://cdn.example/v1.mp4", video.videoDownloadUrl.url);
		Assert.False(video.videoDownloadUrl.svm);
		// The publish date is kept as a long because the value is beyond the int range.
		Assert.Equal(1700000000000L, video.publishDate);
	}
}
