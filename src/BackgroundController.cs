using Syvelix.BravaVo;
using UnityEngine;

/// <summary>
/// A script which configures the background gradient for day and night.
/// </summary>
public class BackgroundController : MonoBehaviour, IDayCycleListener
{

    #region Private Variables

    private const int GradientLayer = 9;
    
    
    /// <summary>
    /// Corners of the gradient mesh in local units, from bottom-left to top-right.
    /// </summary>
    private Vector2 _gradientBegin = new Vector2(-3f, -1.2f);
    private Vector2 _gradientEnd = new Vector2(3, 0.58f);

    // Day colors
    private Color _dayBottomColor = new Color(0.992f, 0.984f, 0.737f, 1);
    private Color _dayMiddleColor = new Color(0.753f, 0.969f, 0.925f, 1);
    private Color _dayTopColor = new Color(0.376f, 0.859f, 0.906f, 1);

    // Night colors
    private Color _nightBottomColor = new Color(1f, 0.984f, 0.718f, 1);
    private Color _nightMiddleColor = new Color(0.156f, 0.278f, 0.584f, 1);
    private Color _nightTopColor = new Color(0.039f, 0.058f, 0.321f, 1);

    // Background gradients
    private GameObject _nightGradient;
    private GameObject _dayGradient;
    public GameObject _solidBackground;



	#endregion


    #region Unity Methods

    /// <summary>
    /// Initialize the background.
    /// </summary>
    private void Awake()
    {
        // Create gradients with different colors and add to the scene.
        _nightGradient = GraphicUtils.CreateGradientObject(GraphicUtils.CreateGradientMesh(_nightTopColor, _nightMiddleColor, _nightBottomColor, _gradientBegin, _gradientEnd), GradientLayer);
        _nightGradient.transform.parent = gameObject.transform;
        _nightGradient.transform.localPosition = new Vector3(
                                                    _nightGradient.transform.localPosition.x,
                                                    _nightGradient.transform.localPosition.y,
                                                    0);
        
        _dayGradient = GraphicUtils.CreateGradientObject(GraphicUtils.CreateGradientMesh(_dayTopColor, _dayMiddleColor, _dayBottomColor, _gradientBegin, _gradientEnd), GradientLayer);
        _dayGradient.transform.parent = gameObject.transform;
        _dayGradient.transform.localPosition = new Vector3(
                                                    _dayGradient.transform.localPosition.x,
                                                    _dayGradient.transform.localPosition.y,
                                                    0);
        // Notice that these objects need to be visible so that we can take screenshot to bg for DownloadManager
        _nightGradient.tag = "NotDisable";
        _dayGradient.tag = "NotDisable";

    }

    /// <summary>
    /// Start Handling periodic gradient switching.
    /// </summary>
    void OnEnable()
    {
        DayCycleManager.RegisterWorldTimeListener(this);
    }

    /// <summary>
    /// Stop Handling periodic gradient switching.
    /// </summary>
    void OnDisable()
    {
        DayCycleManager.UnregisterWorldTimeListener(this);
    }

	#endregion

	#region Public Methods

    public void HandleNight()
    {
        // Show night gradient and hide day gradient.
        _nightGradient.SetActive(true);
        _dayGradient.SetActive(false);
        
        // The solid backdrop takes the top colour of the active gradient, so the edges beyond the
        // mesh match it.
        _solidBackground.GetComponent<Renderer>().material.color = _nightTopColor;
    }

    public void HandleDay()
    {
        // Show day gradient and hide night gradient.
        _nightGradient.SetActive(false);
        _dayGradient.SetActive(true);
        
        _solidBackground.GetComponent<Renderer>().material.color = _dayTopColor;
    }

    #endregion
}
