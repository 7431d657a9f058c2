// Stand-in for the NGUI UI library: UIPopupList, a choice among items; a click picks the next item, onChange fires.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	[System.NonSerialized] public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private string mValue;

	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	private void OnClick()
	{
		if (!enabled || items.Count == 0) return;
		value = items[(items.IndexOf(mValue) + 1) % items.Count];
	}
}
