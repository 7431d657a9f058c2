// Stand-in for the NGUI UI library: UIEventListener, the per-object press/click/drag events.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	[System.NonSerialized] public VoidDelegate onClick;
	[System.NonSerialized] public BoolDelegate onPress;
	[System.NonSerialized] public VoidDelegate onDragOver;
	[System.NonSerialized] public VoidDelegate onDragOut;

	// NGUI messages, sent by UICamera with SendMessage.
	private void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	private void OnPress(bool isPressed)
	{
		if (onPress != null) onPress(gameObject, isPressed);
	}

	private void OnDragOver()
	{
		if (onDragOver != null) onDragOver(gameObject);
	}

	private void OnDragOut()
	{
		if (onDragOut != null) onDragOut(gameObject);
	}

	/// The listener of the object, added when it has none.
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
