// Stand-in for the NGUI UI library: UIProgressBar's value (0..1).
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] private float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}
