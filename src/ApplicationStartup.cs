/*
 * Takes the app out of fullscreen, waits for the logo animation to finish playing, then loads the
 * scene manager's startup scene.
 */
using System.Collections;
using UnityEngine;

public class ApplicationStartup : MonoBehaviour
{
    public Animation _logoAnimation;

    // Use this for initialization
    private void Start() 
    {
        Screen.fullScreen = false;

        StartCoroutine(this.Init());
    }

    public IEnumerator Init()
    {
        yield return StartCoroutine(_logoAnimation.PlayUntilTheEnd());

        // Load Initial scene.
        SceneManager.Instance.LoadScene(SceneManager.Instance.StartupScene, false);
        yield return null;
    }
}
