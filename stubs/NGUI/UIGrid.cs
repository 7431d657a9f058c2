// Stand-in for the NGUI UI library: UIGrid, which lays its children out in cells when asked.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// Cells per line; 0 puts every child on one line.
	public int maxPerLine;
	public bool hideInactive = true;
	/// Lays out again on the grid's next Update.
	public bool repositionNow;

	private void OnEnable()
	{
		repositionNow = true;
	}

	private void Update()
	{
		if (repositionNow) Reposition();
	}

	public void Reposition()
	{
		Place(null);
	}

	public void AddChild(Transform t)
	{
		if (t == null) return;
		t.parent = transform;
		Reposition();
	}

	/// Leaves the child out of the layout (the callers destroy it next).
	public bool RemoveChild(Transform t)
	{
		if (t == null || t.parent != transform) return false;
		Place(t);
		return true;
	}

	private void Place(Transform skip)
	{
		repositionNow = false;
		int n = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t == skip || (hideInactive && !t.gameObject.activeSelf)) continue;
			int line = maxPerLine > 0 ? n / maxPerLine : 0;
			int pos = maxPerLine > 0 ? n % maxPerLine : n;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(pos * cellWidth, -line * cellHeight, z)
				: new Vector3(line * cellWidth, -pos * cellHeight, z);
			n++;
		}
	}
}
