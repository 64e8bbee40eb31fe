/*
 * Asset data listing the free skin types and every scene entry, searched by category and skin type
 * when scene names are resolved.
 */
using UnityEngine;

public class ScenesList : ScriptableObject
{   
    public SceneData.SkinType[] _freeSkins;
    public SceneData.SkinType[] FreeSkins 
    {
        get 
        {
            return _freeSkins;
        }
    }

    public SceneData[] _sceneData;
    public SceneData[] SceneData
    {
        get 
        {
            return _sceneData;
        }
    }

}
