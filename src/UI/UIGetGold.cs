/*
 * Reward popup that shows a given gold text with sound, particles and a tween restarted from its
 * beginning, and closes itself through the UI manager when clicked.
 */
using UnityEngine;
using ELROREL.Core;

namespace Assets.Game.Scripts.UI
{
	[AddComponentMenu("Game/UI/UIGetGold")]
	public class UIGetGold : UIBase
	{
		public AudioSource myAudioSource;
		
		public ParticleSystem myParticleSystem;
		
		public UIPlayTween myPlayTween;
		
		public UILabel lab_Gold;
		
		public override void Init ()
		{
			myPlayTween.resetOnPlay = true;
			// The whole panel is the click target, so a tap anywhere dismisses it.
			UIEventListener.Get(myGameObject).onClick += onClickHandler;
		}
		
		public override void Reset ()
		{
		}
	
		public void Show(string text)
		{
			lab_Gold.text = text;
			
			myAudioSource.Play();
			myParticleSystem.Play();
			myPlayTween.Play(true);
		}
		
		private void onClickHandler(GameObject go){
			gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
		}
		
		public override void Dispose ()
		{
			UIEventListener.Get(myGameObject).onClick -= onClickHandler;
		}
	}
}
