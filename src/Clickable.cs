using System;
using UnityEngine;

/// <summary>
/// A button that runs every method added to it when it is clicked.
/// </summary>
public class Clickable : MonoBehaviour
{
	private Action _methodsToCallOnClick;

	public void AddMethodToCallOnClick(Action method)
	{
		_methodsToCallOnClick += method;
	}

	/// <summary>
	/// Removes by delegate equality, so a new Action for the same method removes the added one.
	/// </summary>
	public void RemoveMethodToCallOnClick(Action method)
	{
		_methodsToCallOnClick -= method;
	}

	private void OnClick()
	{
		_methodsToCallOnClick.Fire();
	}
}
