/*
 * Passes the box-opening animation's end event on to the assigned UIGoldBox, if one is set.
 */
using UnityEngine;

namespace Assets.Game.Scripts.UI
{
	/// <summary>
	/// 动画事件 - 金币盒子
	/// </summary>
	[AddComponentMenu("Game/UI/AnimationEventGoldBox")]
	public class AnimationEventGoldBox : MonoBehaviour
	{
		public UIGoldBox uiGoldBox;

		/// <summary>
		/// 开盒动画完成
		/// </summary>
		public void OpenAnimationFinished()
		{
			if(uiGoldBox != null)
			{
				uiGoldBox.OnOpenAnimationFinishedHandler();
			}
		}
	}
}
