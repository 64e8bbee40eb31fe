/*
 * Each frame, hides the logo while a scene is loading or the World scene is current, and shows it
 * otherwise. Checking activeInHierarchy first means SetActive is called only when the state should
 * change.
 */
using UnityEngine;

public class WaterMarkController : MonoBehaviour
{

    public GameObject _logo;

	private void Update ()
	{
	    if (_logo.activeInHierarchy && 
	        (SceneManager.IsLoading || SceneManager.Instance.CurrentSceneName.Equals("World")))
	    {
	        _logo.SetActive(false);
	    }
        else if (!_logo.activeInHierarchy && !SceneManager.IsLoading && !SceneManager.Instance.CurrentSceneName.Equals("World"))
        {
            _logo.SetActive(true);
        }
	}
}
