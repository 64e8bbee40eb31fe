using UnityEngine;

public static class GraphicUtils
{
	/// <summary>
	/// Vertex-colour shader, the same as WorldBackground's.
	/// </summary>
	private const string VertexColorShader = "Shader \"Vertex Color Only\"{Subshader{BindChannels{Bind \"vertex\", vertex Bind \"color\", color}Pass{}}}";

	/// <summary>
	/// A rectangle from begin (bottom-left) to end (top-right) in three rows of two vertices:
	/// bottom colour at the bottom, middle colour half way up, top colour at the top.
	/// </summary>
	public static Mesh CreateGradientMesh(Color top, Color middle, Color bottom, Vector2 begin, Vector2 end)
	{
		float middleY = (begin.y + end.y) / 2f;
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] {
			new Vector3(begin.x, begin.y, 0), new Vector3(end.x, begin.y, 0),
			new Vector3(begin.x, middleY, 0), new Vector3(end.x, middleY, 0),
			new Vector3(begin.x, end.y, 0), new Vector3(end.x, end.y, 0)
		};
		mesh.colors = new Color[] { bottom, bottom, middle, middle, top, top };
		mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1, 2, 4, 3, 4, 5, 3 };
		return mesh;
	}

	/// <summary>
	/// A new object on the given layer that draws the mesh with its vertex colours.
	/// </summary>
	public static GameObject CreateGradientObject(Mesh mesh, int layer)
	{
		GameObject gradient = new GameObject("Gradient");
		gradient.AddComponent<MeshFilter>().mesh = mesh;
		gradient.AddComponent<MeshRenderer>().material = new Material(VertexColorShader);
		gradient.layer = layer;
		return gradient;
	}
}
