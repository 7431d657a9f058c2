/*
 * Fills the end-of-match screen for a networked game and plays a win or loss effect with a
 * matching sound. Reset(mode, ...) is the entry point: it calls the plain Reset for the banner and
 * title, then shows either the melee panel, with a row per player and an arrow on the local
 * player, or the team panel with both team scores and the result. Init and Dispose add and remove
 * the close-button handler, which closes the screen on release.
 */
using UnityEngine;
using Core = ELROREL.Core;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.TNetGame.Enumeration;
using ELROREL;

namespace Assets.Game.Scripts.UI.TNetGame
{
	/// <summary>
	/// 多人对战游戏结算界面。
	/// </summary>
	[AddComponentMenu("Game/UI/TNetGame/UITNetResult")]
	public class UITNetResult : UIBase
	{
		public UILabel lab_Title;
		
		public UILabel[] lab_Nicknames;
		
		public UILabel[] lab_Scores;
		
		public UILabel lab_TeamRedScore;
		
		public UILabel lab_TeamBlueScore;
		
		public UILabel lab_TeamResultTips;
		
		public GameObject but_Close;
		
		public GameObject[] gam_Arrows;
		
		public GameObject pan_MeleeMode;
		
		public GameObject pan_TeamMode;
		
		public ParticleSystem par_Win;
		
		public ParticleSystem par_Los;
		
		public AudioClip sound_Win;
		
		public AudioClip sound_Los;


		#region UIBase

		/// <summary>
		/// 初始化界面。
		/// </summary>
		public override void Init()
		{
			UIEventListener.Get(but_Close).onPress+=onCloseButtonPressHandler;
		}
		
		/// <summary>
		/// 重置界面
		/// </summary>
		public override void Reset()
		{
			// Requests a banner ad each time the screen is reset.
			RaldaZoAdsHelper.Instance.ShowBannerView(2005);
			
			lab_Title.text=LanguageHelper.Instance.GetString("BATTLE RESULTS");
		}
		
		/// <summary>
		/// 重置界面
		/// </summary>
		public void Reset(TNetGameMode mode,string[] nicknames,int[] scores,int selfIndex,int teamRedScore,int teamBlueScore,TNetTeamColor selfTeam)
		{
			Reset();

			if(mode==TNetGameMode.MeleeMode)
			{
				pan_MeleeMode.SetActive(true);
				pan_TeamMode.SetActive(false);

				// In melee mode the win effect and sound play for every player, whatever their
				// placing.
				par_Win.Play();
				Core.gbb.GetSoundManager.PlayEF(sound_Win);

				// Rows are driven by lab_Nicknames, so lab_Scores and gam_Arrows need at least as
				// many entries, and scores needs at least as many as nicknames. Every row is
				// blanked and its arrow hidden first, so rows past the player count stay empty.
				for(int i=0;i<lab_Nicknames.Length;i++)
				{
					lab_Nicknames[i].text=string.Empty;
					lab_Scores[i].text=string.Empty;
					gam_Arrows[i].SetActive(false);

					if(i<nicknames.Length)
					{
						lab_Nicknames[i].text=nicknames[i];
						lab_Scores[i].text=scores[i].ToString();
						// selfIndex picks the local player's row; a value outside the filled rows
						// shows no arrow.
						if(i==selfIndex)
						{
							gam_Arrows[i].SetActive(true);
						}
					}
				}
			}
			else if(mode==TNetGameMode.TeamMode)
			{
				pan_MeleeMode.SetActive(false);
				pan_TeamMode.SetActive(true);

				lab_TeamRedScore.text=teamRedScore.ToString();
				lab_TeamBlueScore.text=teamBlueScore.ToString();

				// The higher score wins. Example: red 5, blue 3 with selfTeam Blue shows the red
				// victory text and plays the loss particles and sound.
				if(teamRedScore>teamBlueScore)
				{
					lab_TeamResultTips.text=LanguageHelper.Instance.GetString("RED TEAM VICTORY!");
					if(selfTeam==TNetTeamColor.Red)
					{
						par_Win.Play();
						Core.gbb.GetSoundManager.PlayEF(sound_Win);
					}
					else
					{
						par_Los.Play();
						Core.gbb.GetSoundManager.PlayEF(sound_Los);
					}
				}
				else if(teamRedScore<teamBlueScore)
				{
					lab_TeamResultTips.text=LanguageHelper.Instance.GetString("BLUE TEAM VICTORY!");
					if(selfTeam==TNetTeamColor.Blue)
					{
						par_Win.Play();
						Core.gbb.GetSoundManager.PlayEF(sound_Win);
					}
					else
					{
						par_Los.Play();
						Core.gbb.GetSoundManager.PlayEF(sound_Los);
					}
				}
				else
				{
					// On equal scores the draw text shows, with the win effect for everyone.
					lab_TeamResultTips.text=LanguageHelper.Instance.GetString("A DRAW!");
					par_Win.Play();
					Core.gbb.GetSoundManager.PlayEF(sound_Win);
				}
			}
		}

		/// <summary>
		/// 回收资源
		/// </summary>
		public override void Dispose()
		{
			UIEventListener.Get(but_Close).onPress-=onCloseButtonPressHandler;
		}

		#endregion


		#region Handler

		/// <summary>
		/// 关闭
		/// </summary>
		private void onCloseButtonPressHandler(GameObject go,bool state)
		{
			if(!state)
			{
				Core.gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
			}
		}

		#endregion
	}
}
