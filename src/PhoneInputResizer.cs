using UnityEngine;

/// <summary>
/// Sizes the number field to the configured prefix and phone lengths.
/// </summary>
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
		float x = _phone.localSize.x;
		// Width is one character per digit plus two spare; e.g. width 20 with lengths 2 and 9
		// gives 260.
		float num = x * (float)(dddLength + phoneLength + 2);
		_inputBack.width = (int)num;
		_normal.width = (int)num;
		_pressed.width = (int)num;
		_buttonCollider.size = new Vector3((int)num, _buttonCollider.size.y, _buttonCollider.size.z);
		Vector3 localPosition = _ddd.transform.localPosition;
		Vector3 localPosition2 = _phone.transform.localPosition;
		// The prefix starts half a character in from the left edge; the phone sits phoneLength +
		// 0.5 characters in from the right edge.
		_ddd.transform.localPosition = new Vector3(x * 0.5f - num / 2f, localPosition.y, localPosition.z);
		_phone.transform.localPosition = new Vector3(num * 0.5f - x * ((float)phoneLength + 0.5f), localPosition2.y, localPosition2.z);
		Key[] keys = _keys;
		foreach (Key key in keys)
		{
			key.DddLenght = dddLength;
			key.PhoneLength = phoneLength;
		}
	}
}
