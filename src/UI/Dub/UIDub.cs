/*
 * Lists saved dub recordings as one UIDubItem per record read from the microphone helper, and
 * hosts the create and about panels. Items call back into PlayDub and DeleteDub. UICreateNewDub
 * records into the same audioSource and calls UpdateDubList after a save. Reset stops the looping
 * map audio, and the close button restarts it after reopening the classic mode screen.
 */
using System.Collections.Generic;
using UnityEngine;
using ELROREL.Core;

using Data = Assets.Game.Scripts.Data;
using Model = Assets.Game.Scripts.Model;
using Map = Assets.Game.Scripts.Map;

namespace Assets.Game.Scripts.UI.Dub
{
	/// <summary>
	/// 配音
	/// </summary>
	[AddComponentMenu("Game/UI/Dub/UIDub")]
	public class UIDub : UIBase
	{
		/// <summary>
		/// Static, so the about panel opens by itself only on the first Reset of each app run.
		/// </summary>
		public static bool IsFirstOpen = true;

		public GameObject prefab_UIDubItem;
		
		public AudioSource audioSource;
		public UIGrid grid;
		public GameObject but_Close;
		public GameObject but_About;
		public GameObject but_CreateNewDub;
		public UIToggle tog_EnableCustomDub;
		public UILabel lab_CreateNewDub;
		public UILabel lab_EnableCustomDub;
		public UICreateNewDub panel_UICreateNewDub;
		public UIAboutDub panel_UIAboutDub;
		public List<UIDubItem> uiDubItemList = new List<UIDubItem>();

		public override void Init()
		{
			UIEventListener.Get(but_Close).onPress += onCloseButtonPressHandler;
			UIEventListener.Get(but_About).onPress += onAboutButtonPressHandler;
			UIEventListener.Get(but_CreateNewDub).onPress += onCreateNewDubButtonPressHandler;
			
			tog_EnableCustomDub.onChange.Add(new EventDelegate(onEnableCustomDubToggleChangeHandler));
		}
		
		public override void Reset()
		{ 	
			lab_CreateNewDub.text = Data.LanguageHelper.Instance.GetString("CREATE NEW DUB");
			lab_EnableCustomDub.text = Data.LanguageHelper.Instance.GetString("ENABLE CUSTOM DUB");
			tog_EnableCustomDub.Set(Data.MicrophoneHelper.Instance.enableCustomRecords, true);
			
			UpdateDubList();
			
			// The create panel gets this instance so it can use audioSource and call
			// UpdateDubList.
			panel_UICreateNewDub.Reset(this);
			panel_UICreateNewDub.Hide();
			
			panel_UIAboutDub.Reset();
			if(IsFirstOpen)
			{
				IsFirstOpen = false;
				panel_UIAboutDub.Show();
			}
			else
			{
				panel_UIAboutDub.Hide();
			}
			
			Map.LoopAudioManager.Stop();
		}
		
		public override void Dispose()
		{
			UIEventListener.Get(but_Close).onPress -= onCloseButtonPressHandler;
			UIEventListener.Get(but_About).onPress -= onAboutButtonPressHandler;
			UIEventListener.Get(but_CreateNewDub).onPress -= onCreateNewDubButtonPressHandler;

			tog_EnableCustomDub.onChange.Clear();
		}

		/// <summary>
		/// 更新配音
		/// </summary>
		public void UpdateDubList()
		{
			// Old items are destroyed before the rebuild, and the records are re-read, so the list
			// matches the current records exactly.
			if(uiDubItemList.Count > 0)
			{
				for(int i = uiDubItemList.Count - 1; i >= 0; i --)
				{
					Destroy(uiDubItemList[i].myGameObject);
				}
				uiDubItemList.Clear();
			}

			Data.MicrophoneHelper.Instance.UpdateRecords();
			// With no records, the grid ends up empty.
			if(!Data.MicrophoneHelper.Instance.RecordsIsNullOrEmpty())
			{
				UIDubItem uiDubItem = null;
				for(int i = 0; i < Data.MicrophoneHelper.Instance.records.Length; i ++)
				{
					uiDubItem = Instantiate(prefab_UIDubItem).GetComponent<UIDubItem>();
					uiDubItem.Reset(this, Data.MicrophoneHelper.Instance.records[i]);
					grid.AddChild(uiDubItem.myTransform);
					uiDubItem.myTransform.localScale = Vector3.one;
					uiDubItemList.Add(uiDubItem);
				}
			}
			
			// The grid is switched off and on after its children change; DeleteDubItemInList does
			// the same.
			grid.enabled = false;
			grid.enabled = true;
		}
		
		/// <summary>
		/// 删除指定的配音
		/// </summary>
		public void DeleteDubItemInList(UIDubItem item)
		{
			// Items not in the list are ignored, so a second call with the same item does nothing.
			if(uiDubItemList.Contains(item))
			{
				uiDubItemList.Remove(item);
				Destroy(item.myGameObject);
				
				grid.enabled = false;
				grid.enabled = true;
			}
		}
		
		/// <summary>
		/// 播放配音
		/// </summary>
		public void PlayDub(UIDubItem item)
		{
			audioSource.clip = item.audioClip;
			audioSource.Play();
		}
		
		/// <summary>
		/// 删除配音
		/// </summary>
		public void DeleteDub(UIDubItem item)
		{
			// The record is deleted by the clip's name, and the item is removed, only after the
			// user confirms; the records are not re-read.
			ELROREL.Core.gbb.GetUIManager.Confirm().Show(Data.LanguageHelper.Instance.GetString("Are you sure to delete?"), delegate {
				Data.MicrophoneHelper.Instance.DeleteRecord(item.audioClip.name);
				DeleteDubItemInList(item);
			});
		}

		// 关闭界面
		private void onCloseButtonPressHandler(GameObject go, bool state)
		{
			if(!state)
			{
				// Closes this screen, reopens classic mode and restarts the loop audio that Reset
				// stopped.
				ELROREL.Core.gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
				ELROREL.Core.gbb.GetUIManager.OpenUI<UIClassicMode>("UIClassicMode").Reset();
				Map.LoopAudioManager.Play();
			}
		}

		// 关于AI配音
		private void onAboutButtonPressHandler(GameObject go, bool state)
		{
			if(!state)
			{
				panel_UIAboutDub.Show();
			}
		}

		// 创建新配音
		private void onCreateNewDubButtonPressHandler(GameObject go, bool state)
		{
			if(!state)
			{
				panel_UICreateNewDub.Show();
			}
		}
		
		// 开关记录状态
		private void onEnableCustomDubToggleChangeHandler()
		{
			// Stores the toggle value through the microphone helper on every change.
			Data.MicrophoneHelper.Instance.WriteEnableCustomRecordsValue(tog_EnableCustomDub.value);
		}
	}
}
