/*
 * Exposes an inspector-assigned prefab read-only; Start and Update are empty.
 */
using Syvelix.BravaVo;
using UnityEngine;

public class ProductPrefabLinkTool : MonoBehaviour {
	public GameObject _prefabToLink;

	public GameObject PrefabToLink => _prefabToLink;

	private void Start () {
	}
	
	private void Update () {
	}
}
