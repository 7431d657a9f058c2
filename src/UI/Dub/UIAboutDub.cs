/*
 * Panel showing the about text for the dub feature, picked from one of two text assets by the
 * stored language; it plays its tween on Show and hides when the close button is released.
 */
using UnityEngine;
using Data = Assets.Game.Scripts.Data;

namespace Assets.Game.Scripts.UI.Dub
{
	/// <summary>
	/// 关于AI配音
	/// </summary>
	[AddComponentMenu("Game/UI/Dub/UIAboutDub")]
	public class UIAboutDub : UIBase
	{
		public UILabel lab_AboutDub;
		public GameObject but_Close;
		public UIPlayTween playTween;
		public TextAsset text_AboutDub_CN;
		public TextAsset text_AboutDub_EN;
		
		public override void Init()
		{
			playTween.resetOnPlay = true;
			
			UIEventListener.Get(but_Close).onPress += onCloseButtonPressHandler;
		}

		public override void Reset()
		{ 	
			// A stored language value of 2 selects the CN asset; any other value selects the EN
			// one.
			lab_AboutDub.text = Data.GameLocalDataHelper.Instance.data.language == 2 ? text_AboutDub_CN.text : text_AboutDub_EN.text;
		}
		
		public override void Show()
		{
			base.Show();
			playTween.Play(true);
		}
		
		public override void Dispose()
		{
			UIEventListener.Get(but_Close).onPress -= onCloseButtonPressHandler;
		}

		private void onCloseButtonPressHandler(GameObject go, bool state)
		{
			// onPress gives true on press and false on release, so the panel closes on release.
			if(!state)
			{
				Hide();
			}
		}
	}
}
