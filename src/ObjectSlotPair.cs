using System;
using UnityEngine;

/// <summary>
/// An object to hang on the wagon skeleton's slot of that name.
/// </summary>
[Serializable]
public class ObjectSlotPair
{
	public string SlotName;
	public GameObject SlotObject;
}
