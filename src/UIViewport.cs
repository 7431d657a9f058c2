/*
 * Fits this camera's viewport to the screen rectangle spanned by two world anchors seen through a
 * source camera, and scales the orthographic size by the rect's height; it also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null) {
			if (topLeft.gameObject.activeInHierarchy) {
				Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

				// Create the rect
				Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

				// On a 1000x800 screen, with tl at (100,600) and br at (400,200), the rect is
				// (0.1, 0.25, 0.3, 0.5), and with fullSize 1 the size is 0.5.
				float aspeect = fullSize * rect.height;

				if (rect != mCam.rect) {
					mCam.rect = rect;
				}
					
				if (mCam.orthographicSize != aspeect) {
					mCam.orthographicSize = aspeect;
				}

				mCam.enabled = true;
			} else {
				mCam.enabled = false;
			}
		}
	}
}
