/*
 * Promo code input row. It sets a localized title and placeholder label, caps input at 11
 * characters and reformats the text on submit. PromocodeScreen queries its validity, presence and
 * text.
 */
using UnityEngine;

public class ListItemPromocode : MonoBehaviour
{
	public UILabel		_title;
	public UIInput		_codeInput;

	private void Awake()
	{
		if(LocationProvider.Instance != null)
		{
			_title.text   				= LocationProvider.Instance.GetString("PromocodeCodeTitle");
			_codeInput.label.text 		= LocationProvider.Instance.GetString("PromocodeCode");
			_codeInput.characterLimit   = 11;
			
			EventDelegate.Set(_codeInput.onSubmit, InputChanged);
		}
	}

	public void InputChanged()
	{
		// Strips dashes, then reinserts them after the 3rd and 6th characters and uppercases. For
		// example, "abc1234de" becomes "abc-1234de", then "abc-123-4de", then "ABC-123-4DE", which
		// is 11 characters.
		_codeInput.value = _codeInput.value.Replace("-", string.Empty);
		
		if(_codeInput.value.Length > 3)
			_codeInput.value = _codeInput.value.Insert(3, "-");
		
		if(_codeInput.value.Length > 7)
			_codeInput.value = _codeInput.value.Insert(7, "-");
		
		_codeInput.value = _codeInput.value.ToUpper();
	}

	private void Update()
	{
	}

	public bool IsValidCode()
	{
		return PromocodeUtils.IsValid(_codeInput.value);
	}

	public bool HasCode()
	{
		// A code is present whenever the label no longer equals the localized placeholder; any
		// other text counts, including text that fails IsValidCode.
		if(!_codeInput.label.text.Equals(LocationProvider.Instance.GetString("PromocodeCode")))
				return true;

		return false;
	}

	public void SetFocus()
	{
		_codeInput.isSelected = true;
	}

	public string GetCodeText()
	{
		if(HasCode())
			return _codeInput.value.ToUpper();
		else
			return string.Empty;
	}
}
