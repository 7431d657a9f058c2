// Stand-in for the NGUI UI library: UIInput, a text field; the host sets value and calls Submit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public string value = "";
	[System.NonSerialized] public List<EventDelegate> onSubmit = new List<EventDelegate>();

	/// Host API: the user presses return in the field.
	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}
}
