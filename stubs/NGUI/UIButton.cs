// Stand-in for the NGUI UI library: UIButton's state (a disabled button takes no presses, see UICamera).
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public string normalSprite;
}
