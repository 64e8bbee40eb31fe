using UnityEngine;

public class WebViewPlugin : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static void StartWebViewActivity() {
    }
}
