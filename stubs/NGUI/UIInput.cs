// Replacement for NGUI: UIInput and EventDelegate. No keyboard: the text is set through value,
// and Submit() (what the Enter key does) runs onSubmit. The label shows the value, or the text it
// held when the input first used it (the placeholder) while the value is empty.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int characterLimit;
	public bool isSelected;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	string mValue = "";
	string mDefaultText;
	bool mInit;

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (label != null) mDefaultText = label.text;
	}

	public string value
	{
		get { Init(); return mValue; }
		set
		{
			Init();
			mValue = value ?? "";
			if (characterLimit > 0 && mValue.Length > characterLimit) mValue = mValue.Substring(0, characterLimit);
			if (label != null) label.text = mValue.Length == 0 ? mDefaultText : mValue;
		}
	}

	public void Submit()
	{
		if (enabled) EventDelegate.Execute(onSubmit);
	}
}

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback mCallback;

	EventDelegate(Callback call) { mCallback = call; }

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in new List<EventDelegate>(list))
			if (d.mCallback != null) d.mCallback();
	}
}
