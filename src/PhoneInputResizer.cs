/*
 * Fits the phone field to the given prefix and number lengths and passes those lengths to every
 * keypad key. Resize takes the phone label's width as one character width, sizes the background,
 * both sprites and the collider to the total, and places the two labels relative to the left and
 * right edges.
 */
using UnityEngine;

public class PhoneInputResizer : MonoBehaviour
{
	public UISprite _inputBack;

	public UILabel _hint;

	public UILabel _ddd;

	public UILabel _phone;

	public UISprite _normal;

	public UISprite _pressed;

	public BoxCollider _buttonCollider;

	public Key[] _keys;

	public void Resize(int dddLength, int phoneLength)
	{
		float charWidth = _phone.localSize.x;
		// Two extra character widths of room are added. Example: a character width of 20 with
		// lengths 2 and 9 gives 260; the prefix sits at x -120, half a width in from the left
		// edge, and the phone at -60, nine and a half widths left of the right edge.
		float width = charWidth * (dddLength + phoneLength + 2);
		_inputBack.width = (int)width;
		_normal.width = (int)width;
		_pressed.width = (int)width;
		_buttonCollider.size = new Vector3((int)width, _buttonCollider.size.y, _buttonCollider.size.z);
		Vector3 dddPosition = _ddd.transform.localPosition;
		Vector3 phonePosition = _phone.transform.localPosition;
		_ddd.transform.localPosition = new Vector3(charWidth * 0.5f - width / 2f, dddPosition.y, dddPosition.z);
		_phone.transform.localPosition = new Vector3(width * 0.5f - charWidth * (phoneLength + 0.5f), phonePosition.y, phonePosition.z);
		foreach (Key key in _keys)
		{
			key.DddLenght = dddLength;
			key.PhoneLength = phoneLength;
		}
	}
}
