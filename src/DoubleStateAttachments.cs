using System;

/// <summary>
/// Two attachment names for one skeleton slot (an empty slot name means two skin names): State1
/// is used at night and once loaded, State2 by day and while loading.
/// </summary>
[Serializable]
public class DoubleStateAttachments
{
	public string SlotName;
	public string State1;
	public string State2;
}
