// Stand-in for the NGUI UI library: UICamera's input delivery, as a host API that presses, holds and drags over objects.
using UnityEngine;

public static class UICamera
{
	/// Presses and releases the object as a touch would: OnPress(true), OnPress(false), then OnClick, sent with
	/// SendMessage to every script on it (UIEventListener, UIToggle, UIPopupList, UIPlayTween...). Nothing happens
	/// when the object is missing, inactive, or has a UIButton with isEnabled false. Stops early when a handler
	/// deactivates the object. Returns whether the press was delivered.
	public static bool Press(GameObject go)
	{
		if (!Press(go, true)) return false;
		Press(go, false);
		return true;
	}

	/// Only the press (OnPress(true)), or only the release (OnPress(false), then OnClick), so a touch can be held
	/// between frames. Returns whether it was delivered.
	public static bool Press(GameObject go, bool down)
	{
		if (!CanReceive(go)) return false;
		go.SendMessage("OnPress", down, SendMessageOptions.DontRequireReceiver);
		if (down || !IsLive(go)) return true;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// The pressed touch moves by delta (UI pixels, x right, y up): OnDrag(delta).
	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (!CanReceive(go)) return false;
		go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// A dragging touch enters the object: OnDragOver.
	public static bool DragOver(GameObject go)
	{
		if (!CanReceive(go)) return false;
		go.SendMessage("OnDragOver", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// A dragging touch leaves the object: OnDragOut.
	public static bool DragOut(GameObject go)
	{
		if (!CanReceive(go)) return false;
		go.SendMessage("OnDragOut", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	private static bool IsLive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	private static bool CanReceive(GameObject go)
	{
		if (!IsLive(go)) return false;
		UIButton button = go.GetComponent<UIButton>();
		return button == null || button.isEnabled;
	}
}
