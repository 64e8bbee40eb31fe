/*
 * Its click handler only writes a debug log message.
 */
using UnityEngine;

public class RepeatButton : GraphicalButton {

	void OnClick () {
		Debug.Log("You clicked RepeatButton");
	}
}
