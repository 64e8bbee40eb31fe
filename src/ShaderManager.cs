using UnityEngine;

public class ShaderManager : MonoBehaviour {
	
	float _time = 0f;

	public void Awake() {
		// Kept across level loads, so the global time keeps running.
		GameObject.DontDestroyOnLoad(this);
	}

	// Update is called once per frame
	void Update () {
		// The time wraps into the 0 to 10 range, which keeps _WrappedTime small for shaders.
		_time += Time.deltaTime;
		if (_time > 10f)
						_time -= 10f;

		Shader.SetGlobalFloat ("_WrappedTime", _time);
	}
}
