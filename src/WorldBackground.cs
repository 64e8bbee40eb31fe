/*
 * On Awake, builds a screen-wide gradient mesh from _stripes: each stripe gives one row of two
 * vertices in its colour, and neighbouring rows are joined by a quad, so colours blend between
 * rows. The mesh is drawn with a vertex-colour shader and placed on layer 9 with the NotDisable
 * tag. FadeOut and FadeIn recolour the same mesh by blending the stripe colours toward or from a
 * single colour.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class WorldBackground : MonoBehaviour, IDayCycleListener {

	const int     GradientLayer  = 9;

	public Color _fadeInColor;
	public Color _fadeOutColor;

	[System.Serializable]
		public class Stripe
	{
		public Color _color;
		public float _height;

		public Color Color{ get { return _color; } }
		public float Height{ get { return _height; } }
	}

	public Stripe[] _stripes;

	private MeshFilter       _meshFilter;
	private Mesh             _mesh;
	private Material         _material;
	private Color[]          _vertexColors;
	private Color[] _tempVertexColors;
	private Color[] _fadeInVertexColors;
	private Color[] _fadeOutVertexColors;

	void Awake(){

		_mesh = new Mesh();
		float screeSizeRatio = (float) Screen.width / (float) Screen.height;
		Vector2 bottomLeft = new Vector2(-768 * screeSizeRatio, 0);
		Vector2 topRight   = new Vector2(768 * screeSizeRatio, -1536);

		Vector3[] vertices = new Vector3[2 * _stripes.Length];
		_vertexColors = new Color [2 * _stripes.Length];
		_tempVertexColors = new Color [2 * _stripes.Length];
		_fadeInVertexColors = new Color [2 * _stripes.Length];
		_fadeOutVertexColors = new Color [2 * _stripes.Length];
		for (int i = 0; i < _stripes.Length; i++) {
			// A height of 1 maps to y 0 and a height of 0 to y -1536; for example, 0.25 gives
			// -1536 * 0.75 = -1152. Each side reaches 768 times the aspect ratio, about 1365 at
			// 16:9.
			float height = bottomLeft.y + (topRight.y-bottomLeft.y) * (1 - _stripes[i].Height);
			vertices [2 * i]     = new Vector3 (bottomLeft.x, bottomLeft.y + height, 0);
			vertices [2 * i + 1] = new Vector3 (topRight.x, bottomLeft.y + height, 0);

			_vertexColors [2 * i] = _stripes[i].Color;
			_vertexColors [2 * i + 1] = _stripes[i].Color;

			_fadeInVertexColors [2 * i] = _fadeInColor;
			_fadeInVertexColors [2 * i + 1] = _fadeInColor;
			
			_fadeOutVertexColors [2 * i] = _fadeOutColor;
			_fadeOutVertexColors [2 * i + 1] = _fadeOutColor;
		}

		// One quad (6 indices) between each pair of neighbouring stripe rows.
		int[] triangles = new int[(_stripes.Length - 1) * 6];
		int trianglesCount = 0;
		int verticesCount  = 0;
		// With one stripe the loop builds nothing, and with no stripes the requested length is -6,
		// which new int[] rejects. Rows v and v+2 belong to consecutive stripes.
		while (trianglesCount < triangles.Length) {
			triangles[trianglesCount]   = verticesCount + 2; 
			triangles[trianglesCount+1] = verticesCount + 1; 
			triangles[trianglesCount+2] = verticesCount; 

			triangles[trianglesCount+3] = verticesCount + 1; 
			triangles[trianglesCount+4] = verticesCount + 2; 
			triangles[trianglesCount+5] = verticesCount + 3; 

			trianglesCount += 6;
			verticesCount += 2;
		}

		_mesh.vertices  = vertices;
        _mesh.colors    = _vertexColors;
		_mesh.triangles = triangles;

		// The shader binds only vertex position and colour, so the mesh shows its vertex colours.
		_material = new Material ("Shader \"Vertex Color Only\"{Subshader{BindChannels{Bind \"vertex\", vertex Bind \"color\", color}Pass{}}}");
		_meshFilter = gameObject.AddComponent (typeof(MeshFilter)) as MeshFilter;
		MeshRenderer meshRenderer = gameObject.AddComponent (typeof(MeshRenderer)) as MeshRenderer;

		_meshFilter.mesh = _mesh;
		meshRenderer.material = _material;

		gameObject.layer = GradientLayer;
		gameObject.tag = "NotDisable";
	}

	void OnEnable() {
		DayCycleManager.RegisterWorldTimeListener(this);
	}

	void OnDisable() {
		DayCycleManager.UnregisterWorldTimeListener(this);
	}

	public void HandleNight()
    {
    }

	public void HandleDay()
    {
    }

	/// <summary>
	/// Color.Lerp clamps t to 0..1: 0 shows the stripe colours and 1 the fade-out colour. The
	/// shared _tempVertexColors buffer is overwritten on each call.
	/// </summary>
	public void FadeOut(float t){
 		for(int i = 0; i < _vertexColors.Length; i++) {
			_tempVertexColors[i] = Color.Lerp(_vertexColors[i], _fadeOutVertexColors[i], t);
		}
		_mesh.colors = _tempVertexColors;	
		_meshFilter.mesh = _mesh;	
	}

	/// <summary>
	/// The reverse blend: a t of 0 shows the fade-in colour and 1 the stripe colours.
	/// </summary>
	public void FadeIn(float t){
		for(int i = 0; i < _vertexColors.Length; i++) {
			_tempVertexColors[i] = Color.Lerp(_fadeInVertexColors[i], _vertexColors[i], t);
		}
		_mesh.colors = _tempVertexColors;
		_meshFilter.mesh = _mesh;
	}
}
