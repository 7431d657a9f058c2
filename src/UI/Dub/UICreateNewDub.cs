/*
 * Records a short microphone clip into the owning UIDub's shared audioSource, plays it back on
 * request, and saves it after a confirm dialog. A timer limited to RECORD_TIME drives the progress
 * bar and label: Show sets it to full so it stays idle, and starting a recording or a replay sets
 * it to 0 so Update runs it up again. Reset(UIDub) must be called first so uiDub is set.
 */
using UnityEngine;

using Data = Assets.Game.Scripts.Data;

namespace Assets.Game.Scripts.UI.Dub
{
	/// <summary>
	/// 创建新配音
	/// </summary>
	[AddComponentMenu("Game/UI/Dub/UICreateNewDub")]
	public class UICreateNewDub : UIBase
	{
		/// <summary>
		/// Seconds; passed to StartRecord and also used as the timer's upper limit.
		/// </summary>
		public const int RECORD_TIME = 2;

		public UIDub uiDub;
		
		public GameObject but_StartRecord;			// 开始录制
		public GameObject but_Replay;				// 重新录制
		public GameObject but_Save;					// 保存
		public GameObject but_Close;				// 关闭
		
		public UILabel lab_StartRecord;
		public UILabel lab_Replay;
		public UILabel lab_Save;
		public UILabel lab_Time;
		public UIProgressBar progress_Time;
		public UIPlayTween playTween;
		
		private float _timer = 0;
		
		public override void Init()
		{
			playTween.resetOnPlay = true;
			
			// 设置事件
			UIEventListener.Get(but_StartRecord).onPress += onStartRecordButtonPressHandler;
			UIEventListener.Get(but_Replay).onPress += onReplayButtonPressHandler;
			UIEventListener.Get(but_Save).onPress += onSaveButtonPressHandler;
			UIEventListener.Get(but_Close).onPress += onCloseButtonPressHandler;
		}

		public override void Reset()
		{ 	
			lab_StartRecord.text = Data.LanguageHelper.Instance.GetString("START RECORD");
			lab_Replay.text = Data.LanguageHelper.Instance.GetString("REPLAY");
			lab_Save.text = Data.LanguageHelper.Instance.GetString("SAVE");
		}

		public void Reset(UIDub uiDub)
		{
			Reset();
			this.uiDub = uiDub;
		}
		
		public override void Show()
		{
			base.Show();

			if(uiDub != null)
			{
				// Clearing the clip turns off replay and save until a new recording exists, since
				// both need a non-null clip.
				uiDub.audioSource.clip = null;
			}

			playTween.Play(true);
			setTimer(RECORD_TIME);
		}

		protected void Update()
		{
			if(_timer < RECORD_TIME)
			{
				// Unscaled time keeps the bar moving even when Time.timeScale is 0.
				_timer += Time.unscaledDeltaTime;
				setTimer(_timer);
			}
		}

		public override void Dispose()
		{
			UIEventListener.Get(but_StartRecord).onPress -= onStartRecordButtonPressHandler;
			UIEventListener.Get(but_Replay).onPress -= onReplayButtonPressHandler;
			UIEventListener.Get(but_Save).onPress -= onSaveButtonPressHandler;
			UIEventListener.Get(but_Close).onPress -= onCloseButtonPressHandler;
		}

		private void setTimer(float timer)
		{
			_timer = timer;
			
			// Example: a _timer of 0.5 gives a bar value of 0.25 and the label "00.50"; anything
			// above 2 is clamped to 2 and shows "02.00".
			if(_timer > RECORD_TIME)
			{
				_timer = RECORD_TIME;
			}
			
			progress_Time.value = _timer / RECORD_TIME;
			lab_Time.text = _timer.ToString("00.00");
		}

		private void onStartRecordButtonPressHandler(GameObject go, bool state)
		{
			if(!state)
			{
				if(Data.MicrophoneHelper.Instance.IsEnabled() && uiDub != null)
				{
					// The new clip replaces any earlier one in the shared audio source that UIDub
					// also plays from.
					uiDub.audioSource.clip = Data.MicrophoneHelper.Instance.StartRecord(false, RECORD_TIME);
					setTimer(0f);
				}
				else
				{
					ELROREL.Core.gbb.GetUIManager.Alert().Show(Data.LanguageHelper.Instance.GetString("Device not available"));
				}
			}
		}
		
		private void onReplayButtonPressHandler(GameObject go, bool state)
		{
			if(!state)
			{
				if( uiDub != null && uiDub.audioSource.clip != null)
				{
					uiDub.audioSource.Play();
					setTimer(0f);
				}
			}
		}
		
		private void onSaveButtonPressHandler(GameObject go, bool state)
		{
			if(!state)
			{
				if( uiDub != null && uiDub.audioSource.clip != null)
				{
					ELROREL.Core.gbb.GetUIManager.Confirm().Show(Data.LanguageHelper.Instance.GetString("Confirm save?"), delegate {
						try{
							// If saving throws, the error is shown in an alert; the finally block
							// still refreshes the list and hides the panel.
							Data.MicrophoneHelper.Instance.SaveRecord(uiDub.audioSource.clip);
						}
						catch(System.Exception ex){
							ELROREL.Core.gbb.GetUIManager.Alert().Show(ex.ToString());
						}
						finally{
							uiDub.UpdateDubList();
							Hide();
						}
					});
				}
			}
		}
		
		private void onCloseButtonPressHandler(GameObject go, bool state)
		{
			if(!state)
			{
				Hide();
			}
		}
	}
}
