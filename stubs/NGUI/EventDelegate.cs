// Stand-in for the NGUI UI library: EventDelegate, the callback kept in NGUI's event lists.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public void Execute()
	{
		if (mCallback != null) mCallback();
	}

	/// Runs every delegate of the list; a copy is walked, so a callback may Clear or Add to the list.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		EventDelegate[] copy = list.ToArray();
		for (int i = 0; i < copy.Length; i++)
		{
			if (copy[i] != null) copy[i].Execute();
		}
	}
}
