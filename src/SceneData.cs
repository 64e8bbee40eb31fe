/*
 * Serializable description of a scene (name, category, skin type and bundle name) with read-only
 * properties over the public fields, plus the enums for skins, scene categories and scene types.
 * SceneCategoryType groups the categories into broader scene types.
 */
using UnityEngine;
using System;

[Serializable] 
public class SceneData {

	public string _name;
	public SceneCategory _category;
	public SkinType _type;
	public string _bundleName;

	public string Name { get{return _name;} }
	public SceneCategory Category { get{return _category;} }
	public SkinType Type { get{return _type;} }
	public string BundleName { get{return _bundleName;} }

	/// <summary>
	/// Unity serializes enum fields by integer value, so inserting or reordering members changes
	/// the meaning of data already saved.
	/// </summary>
	public enum SkinType 
	{
		Universal,
        Vintage,
        Classic,
        IdeasKids,
        Submarine,
        Farm,
        China
	}
	
	public static SceneType SceneCategoryType(SceneCategory sceneCategory)
	{
		switch (sceneCategory) 
		{
		case SceneData.SceneCategory.World:
		case SceneData.SceneCategory.Playground:
		case SceneData.SceneCategory.SkinChange:
		case SceneData.SceneCategory.Lullaby:
			return SceneData.SceneType.FeatureList;
		case SceneData.SceneCategory.VideoWagon:
		case SceneData.SceneCategory.VideoChest:
			return SceneData.SceneType.PlayList;
		case SceneData.SceneCategory.VideoGroupWagon:
			return SceneData.SceneType.Category;
		case SceneData.SceneCategory.AnimalsGame:
		case SceneData.SceneCategory.ColoringBookGame:
		case SceneData.SceneCategory.ConnectDotsGame:
		case SceneData.SceneCategory.LearnToDrawGame:
		case SceneData.SceneCategory.MagicPianoGame:
		case SceneData.SceneCategory.MemoryGame:
		case SceneData.SceneCategory.PuzzlesGame:
		case SceneData.SceneCategory.ShadowsGame:
		case SceneData.SceneCategory.VideoPlayer:
			return SceneData.SceneType.Content;
		// EntryPoint, Loader, LocalizedAudio and Content have no case of their own and land here,
		// returning Unknown with a warning.
		default:
			Debug.LogWarning("Unkown SceneCategory Type");
			return SceneData.SceneType.Unknown;
		}
	}
	
	/// <summary>
	/// The same ordering rule as SkinType applies to serialized values; a new member also needs a
	/// case in SceneCategoryType, or it maps to Unknown.
	/// </summary>
	public enum SceneCategory
	{
		EntryPoint,
		Loader,
		World,
		Playground,
		VideoWagon,
		LocalizedAudio,
		Content,
		AnimalsGame,
		ColoringBookGame,
		ConnectDotsGame,
		LearnToDrawGame,
		MagicPianoGame,
		MemoryGame,
		PuzzlesGame,
		ShadowsGame,
		SkinChange,
		VideoChest,
		VideoGroupWagon,
		Lullaby,
		VideoPlayer		
	}

	public enum SceneType
	{
		FeatureList,
		Category,
		PlayList,
		Content,
		Unknown		
	}
	
}
