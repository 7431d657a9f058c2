// Stand-in for the NGUI UI library: widgets (UIWidget, UILabel, UISprite, UITexture) keeping their state.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	/// The alpha of the widget's colour.
	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Vector3 worldCenter
	{
		get { return transform.position; }
	}

	/// Sizes the widget to its art; there is no art here, so it keeps the state as it is.
	public virtual void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	/// The text as set, NGUI markup ([b], [ff0000]…[-]) included.
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
