// Stand-in for the NGUI UI library: UIToggle, a checkbox that flips on click and fires onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	[System.NonSerialized] public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private bool mValue;

	public bool value
	{
		get { return mValue; }
		set { Set(value, false); }
	}

	/// Sets the state; onChange runs when it changes. The second argument (no animation) changes nothing here.
	public void Set(bool state, bool instantly)
	{
		if (mValue == state) return;
		mValue = state;
		EventDelegate.Execute(onChange);
	}

	private void OnClick()
	{
		if (enabled) value = !mValue;
	}
}
