using UnityEngine;

/// <summary>
/// TransitionController manages screeshots transitions.
/// Support for using it as a overlay camera or shooting area.
/// Support for mobile devices. No more NPOT threatments.
/// </summary>
public class TransitionController : MonoBehaviour
{
#region members

    [SerializeField]
    private UITexture _texture;

    private RenderTexture _renderTexture;

    private Camera _camera;

    [SerializeField]
    private int _baseHeight = 1536;

#endregion

#region properties

    public UITexture Texture
    {
        get { return _texture; }
    }

#endregion

#region methods

    void Awake()
    {
        // Sized in screen pixels with no depth buffer. It keeps this size if the screen changes
        // after Awake.
        _renderTexture = new RenderTexture(Screen.width, Screen.height, 0);
        _renderTexture.name = "TransitionTexture";
        _renderTexture.anisoLevel = 0;
        _renderTexture.wrapMode = TextureWrapMode.Clamp;
        _renderTexture.format = RenderTextureFormat.ARGB32;
        _renderTexture.filterMode = FilterMode.Bilinear;

        _texture.mainTexture = _renderTexture;
        // Base height scaled to the aspect ratio, plus 20 on each axis: 1920x1080 gives
        // ceil(1536*1.7778)+20 = 2751 by 1556.
        _texture.width = Mathf.CeilToInt(_baseHeight * ((float)Screen.width / (float)Screen.height)) + 20;
        _texture.height = _baseHeight + 20;
    }

    void OnDestroy()
    {
        Destroy(_renderTexture);
    }

    public void StartRecording()
    {
        // Getting main camera
        _camera = Camera.main;
        // While set, the main camera renders into the texture instead of the screen. Camera.main
        // is read on each start and must exist.
        _camera.targetTexture = _renderTexture;

        // Showing texture view
        _texture.gameObject.SetActive(true);
    }

    public void StopRecording()
    {
        // Unshowing texture view
        _texture.gameObject.SetActive(false);

        // Null if StopRecording runs before any StartRecording.
        if (_camera)
        {
            _camera.targetTexture = null;
        }
    }

#endregion
}
