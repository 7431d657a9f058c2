/*
 * Passes the box-opening animation's end event on to the assigned UICarBox, if one is set.
 */
using UnityEngine;

namespace Assets.Game.Scripts.UI
{
	/// <summary>
	/// 动画事件 - 盲盒
	/// </summary>
	[AddComponentMenu("Game/UI/AnimationEventCarBox")]
	public class AnimationEventCarBox : MonoBehaviour
	{
		public UICarBox uiCarBox;

		/// <summary>
		/// 开盒动画完成
		/// </summary>
		public void OpenAnimationFinished()
		{
			if(uiCarBox != null)
			{
				uiCarBox.OnOpenAnimationFinishedHandler();
			}
		}
	}
}
