using System;
using UnityEngine;

/// <summary>
/// A background layer prefab and the z depth it is placed at.
/// </summary>
[Serializable]
public class WorldLayer
{
	public GameObject LayerObject;
	public int Depth;
}
