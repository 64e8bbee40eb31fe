// Replacement for NGUI: UISlider, UIRoot, UIAnchor, UIFont (kept values only; nothing is drawn).
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public float value;
}

public class UIRoot : MonoBehaviour
{
	public int maximumHeight = 1536;
}

public class UIAnchor : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}
