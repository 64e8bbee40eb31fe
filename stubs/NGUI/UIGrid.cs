// Replacement for NGUI: UIGrid. Lays out the active children in cells, left to right, wrapping
// after maxPerLine (0: one row), rows going down; sorted by onCustomSort when sorting is Custom.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Sorting { None, Custom }

	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public Sorting sorting;
	public Comparison<Transform> onCustomSort;
	public bool repositionNow;

	void Update()
	{
		if (repositionNow) Reposition();
	}

	public void Reposition()
	{
		repositionNow = false;
		List<Transform> cells = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			if (transform.GetChild(i).gameObject.activeSelf) cells.Add(transform.GetChild(i));
		if (sorting == Sorting.Custom && onCustomSort != null) cells.Sort(onCustomSort);
		for (int i = 0; i < cells.Count; i++)
		{
			int column = maxPerLine > 0 ? i % maxPerLine : i, row = maxPerLine > 0 ? i / maxPerLine : 0;
			cells[i].localPosition = new Vector3(cellWidth * column, cellHeight * -row, cells[i].localPosition.z);
		}
	}
}
