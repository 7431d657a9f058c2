/*
 * Shows the end-of-round screen. Reset fills in score and gold, plays the menu tween, and runs the
 * mode-specific best-record update. It then decides whether the gift panel appears and saves local
 * data, so any best written by the config methods is stored. Next it reports the score and shows a
 * banner. Last, it asks the ads helper whether to offer the reward button, which answers through
 * setGetGoldBoxActive. Handlers that move to the gold box or car box close this screen and pass a
 * callback that reopens it and calls Reset again.
 */
using System;
using UnityEngine;
using static ELROREL.Core.velvator;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Data;
using UnityEngine.UI;
using Assets.Game.Scripts.DataStruct;
using Assets.Game.Scripts.RaldaZo;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIResult")]
    public class UIResult : UIBase
    {
        //label
        public UILabel lab_Score;
        public UILabel lab_BestScore;
        public UILabel lab_Time;
        public UILabel lab_Gold;
        public UILabel lab_NewBestScore_BestScore;
        public UILabel lab_NewBestScore_Title;
        public UILabel lab_NewBestScore_Tips;
        public UILabel lab_GetGoldBox_Text;
        public UILabel lab_BuyCarBox_Text;
        public UILabel lab_Exit;
        public UILabel lab_Ranking;
        //button
        public GameObject but_Exit;
        public GameObject but_RankingList;
        public GameObject but_PlayAd;
        public GameObject but_CarBox;
        public GameObject but_Back;
        //panel
        public GameObject pan_GetGoldBox;
        public GameObject pan_BuyCarBox;
        public GameObject pan_NewBestScore;
        //tween
        public UIPlayTween ptw_Menu;
        public UIPlayTween ptw_NewBestScore;
        public UIPlayTween ptw_GetGoldBox;
        public UIPlayTween ptw_BuyCarBox;

        public GameObject guid_Arrow;

        public override void Init()
        {
            UIEventListener.Get(but_Exit).onPress += onExitButtonPressHandler;
            UIEventListener.Get(but_RankingList).onPress += onRankingListButtonPressHandler;
            UIEventListener.Get(but_PlayAd).onPress += onPlayAdButtonPressHandler;
            UIEventListener.Get(but_CarBox).onPress += onCarBoxButtonPressHandler;
            UIEventListener.Get(but_Back).onPress += onBackButtonPressHandler;
            // With resetOnPlay set, every Play restarts these tweens from their start, which
            // matters because Reset can run many times on the same instance.
            ptw_Menu.resetOnPlay = true;
            ptw_NewBestScore.resetOnPlay = true;
            ptw_GetGoldBox.resetOnPlay = true;
            ptw_BuyCarBox.resetOnPlay = true;

        }

        public override void Reset()
        {
            lab_Score.text = BaseGameMode.Instance.score.ToString();
            lab_Gold.text = GameLocalDataHelper.Instance.data.gold.ToString();
            lab_GetGoldBox_Text.text = LanguageHelper.Instance.GetString("FREE GOLD");
            lab_Exit.text = LanguageHelper.Instance.GetString("BACK");
            lab_Ranking.text = LanguageHelper.Instance.GetString("RANKING");

            // Reset hides the ranking button and its label every time it runs.
            but_RankingList.SetActive(false);
            lab_Ranking.gameObject.SetActive(false);
            ptw_Menu.Play(true);

            gameModeConfig();

            // The gold box starts hidden and is shown only if the ads helper later reports a
            // positive status.
            setGetGoldBoxActive(0);

            // The arrow shows only while guid is 3, and the same value keeps the gift panel hidden
            // below.
            guid_Arrow.SetActive(GameLocalDataHelper.Instance.data.guid == 3);

            // Example: gold 300 with guid 0 shows the gift panel; gold 299, or any gold with guid
            // 3, hides it.
            if (GameLocalDataHelper.Instance.data.gold >= 300 && GameLocalDataHelper.Instance.data.guid != 3)
            {
                lab_BuyCarBox_Text.text = LanguageHelper.Instance.GetString("BUY GIFT");
                pan_BuyCarBox.SetActive(true);
                ptw_BuyCarBox.Play(true);
            }
            else
            {
                pan_BuyCarBox.SetActive(false);
            }

            // Saved after gameModeConfig so that a new best written this round is stored before
            // the score is reported.
            GameLocalDataHelper.Instance.Save();
            RaldaZoRanklistHelper.Instance.ReportScore(null);
            RaldaZoAdsHelper.Instance.ShowBannerView(1005);
            // The helper passes a status to setGetGoldBoxActive; a positive value becomes the gold
            // amount shown.
            RaldaZoAdsHelper.Instance.CheckIsShowAdButton(1006, setGetGoldBoxActive);
        }


        public override void Dispose()
        {
            UIEventListener.Get(but_Exit).onPress -= onExitButtonPressHandler;
            UIEventListener.Get(but_RankingList).onPress -= onRankingListButtonPressHandler;
            UIEventListener.Get(but_PlayAd).onPress -= onPlayAdButtonPressHandler;
            UIEventListener.Get(but_CarBox).onPress -= onCarBoxButtonPressHandler;
            UIEventListener.Get(but_Back).onPress -= onBackButtonPressHandler;
            RaldaZoAdsHelper.Instance.CloseBannerView(1005);
        }

        /// <summary>
        /// Status 0 or below hides the panel. Example: a status of 50 shows the panel with "+50"
        /// followed by the localized "GOLD". The null checks let the method run when the panel or
        /// its tween is not assigned.
        /// </summary>
        private void setGetGoldBoxActive(int status)
        {
            bool isPanActive = status > 0;
            if (pan_GetGoldBox != null)
            {
                pan_GetGoldBox.SetActive(isPanActive);
            }
            if (isPanActive && pan_GetGoldBox != null && ptw_GetGoldBox != null)
            {
                lab_GetGoldBox_Text.text = "+" + status + LanguageHelper.Instance.GetString("GOLD");
                ptw_GetGoldBox.Play(true);
            }
        }

        /// <summary>
        /// A mode type not listed leaves the best, time and new-best labels as they were on the
        /// previous showing.
        /// </summary>
        private void gameModeConfig()
        {
            switch (BaseGameMode.SelectGameModeType)
            {
                case GameModeType.EndlessMode:
                    configEndlessMode();
                    break;
                case GameModeType.CollectionMode:
                    configCollectionMode();
                    break;
                case GameModeType.DestroyMode:
                    configDestroyMode();
                    break;
                case GameModeType.OccupyMode:
                    configOccupyMode();
                    break;
            }
        }

        private void configEndlessMode()
        {
            // The label is written before the comparison, so it shows the best from before this
            // round.
            lab_BestScore.text = "BEST " + GameLocalDataHelper.Instance.data.bestScore.ToString();
            lab_Time.text = string.Empty;
            // The comparison is strictly greater, so tying the best is not a new record. Because
            // the best is updated here, a later Reset for the same round finds score equal to best
            // and does not show the panel again.
            if (BaseGameMode.Instance.score > GameLocalDataHelper.Instance.data.bestScore)
            {
                GameLocalDataHelper.Instance.data.bestScore = BaseGameMode.Instance.score;
                lab_NewBestScore_Title.text = LanguageHelper.Instance.GetString("NEW BEST");
                lab_NewBestScore_Tips.text = LanguageHelper.Instance.GetString("YOU ARE AWESOME !");
                lab_NewBestScore_BestScore.text = GameLocalDataHelper.Instance.data.bestScore.ToString();
                pan_NewBestScore.SetActive(true);
                ptw_NewBestScore.Play(true);
                GetSoundManager.PlayEF(GlobalRes.Instance.Sound_NewBestScore, 1f, 1f);
            }
            else
            {
                pan_NewBestScore.SetActive(false);
            }
        }

        private void configCollectionMode()
        {
            // Same flow as endless mode, using the collection-mode best score.
            lab_BestScore.text = "BEST " + GameLocalDataHelper.Instance.data.bestScoreCollectionMode.ToString();
            lab_Time.text = string.Empty;
            if (BaseGameMode.Instance.score > GameLocalDataHelper.Instance.data.bestScoreCollectionMode)
            {
                GameLocalDataHelper.Instance.data.bestScoreCollectionMode = BaseGameMode.Instance.score;
                lab_NewBestScore_Title.text = LanguageHelper.Instance.GetString("NEW BEST");
                lab_NewBestScore_Tips.text = LanguageHelper.Instance.GetString("YOU ARE AWESOME !");
                lab_NewBestScore_BestScore.text = GameLocalDataHelper.Instance.data.bestScoreCollectionMode.ToString();
                pan_NewBestScore.SetActive(true);
                ptw_NewBestScore.Play(true);

                GetSoundManager.PlayEF(GlobalRes.Instance.Sound_NewBestScore, 1f, 1f);
            }
            else
            {
                pan_NewBestScore.SetActive(false);
            }
        }

        private void configDestroyMode()
        {
            // Same flow as endless mode, using the destroy-mode best score.
            lab_BestScore.text = "BEST " + GameLocalDataHelper.Instance.data.bestScoreDestroyMode.ToString();
            lab_Time.text = string.Empty;
            if (BaseGameMode.Instance.score > GameLocalDataHelper.Instance.data.bestScoreDestroyMode)
            {
                GameLocalDataHelper.Instance.data.bestScoreDestroyMode = BaseGameMode.Instance.score;
                lab_NewBestScore_Title.text = LanguageHelper.Instance.GetString("NEW BEST");
                lab_NewBestScore_Tips.text = LanguageHelper.Instance.GetString("YOU ARE AWESOME !");
                lab_NewBestScore_BestScore.text = GameLocalDataHelper.Instance.data.bestScoreDestroyMode.ToString();
                pan_NewBestScore.SetActive(true);
                ptw_NewBestScore.Play(true);

                GetSoundManager.PlayEF(GlobalRes.Instance.Sound_NewBestScore, 1f, 1f);
            }
            else
            {
                pan_NewBestScore.SetActive(false);
            }
        }

        private void configOccupyMode()
        {
            // The occupy score best is updated silently. The new-best panel for this mode depends
            // only on the finish time.
            lab_BestScore.text = "BEST " + GameLocalDataHelper.Instance.data.bestScoreOccupyMode;
            if (BaseGameMode.Instance.score > GameLocalDataHelper.Instance.data.bestScoreOccupyMode)
            {
                GameLocalDataHelper.Instance.data.bestScoreOccupyMode = BaseGameMode.Instance.score;
            }
            // A time of zero or less counts as unset and becomes 9999, so any finish time below
            // 9999 seconds beats it.
            if (GameLocalDataHelper.Instance.data.bestTimeOccupyMode <= 0)
            {
                GameLocalDataHelper.Instance.data.bestTimeOccupyMode = 9999;
            }

            OccupyMode om = BaseGameMode.Instance.GetGameMode<OccupyMode>();
            if (om.isSuccessOccupy)
            {
                // gameTime is read as whole seconds and shown as two-digit minutes and seconds.
                // Example: 125 gives "02:05".
                TimeSpan ct = new TimeSpan(0, 0, BaseGameMode.Instance.gameTime);
                lab_Time.text = (ct.Minutes < 10 ? "0" + ct.Minutes.ToString() : ct.Minutes.ToString())
                    + ":" + (ct.Seconds < 10 ? "0" + ct.Seconds.ToString() : ct.Seconds.ToString());
                // Lower is better here, and the comparison is strict, so an equal time is not a
                // record.
                if (BaseGameMode.Instance.gameTime < GameLocalDataHelper.Instance.data.bestTimeOccupyMode)
                {
                    GameLocalDataHelper.Instance.data.bestTimeOccupyMode = BaseGameMode.Instance.gameTime;
                    lab_NewBestScore_Title.text = LanguageHelper.Instance.GetString("NEW BEST");
                    lab_NewBestScore_Tips.text = LanguageHelper.Instance.GetString("YOU ARE AWESOME !");
                    // The new-best label reuses the formatted time instead of a score.
                    lab_NewBestScore_BestScore.text = lab_Time.text;
                    pan_NewBestScore.SetActive(true);
                    ptw_NewBestScore.Play(true);

                    GetSoundManager.PlayEF(GlobalRes.Instance.Sound_NewBestScore, 1f, 1f);
                }
                else
                {
                    // A successful occupy that does not beat the best time hides the panel.
                    pan_NewBestScore.SetActive(false);
                }
            }
            else
            {
                // A failed occupy shows no time and no new-best panel.
                lab_Time.text = string.Empty;
                pan_NewBestScore.SetActive(false);
            }
        }

        #region "--Event Handle--"
        /// <summary>
        /// This screen closes before the scene load is requested.
        /// </summary>
        private void onExitButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                BaseGameMode.LoadSceneBySelect(false);
            }
        }

        private void onRankingListButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                SocialHelper.Instance.ShowLeaderBoard();
            }
        }

        private void onPlayAdButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // The offer is hidden before the ad plays, so it stays gone while the video runs
                // and after it.
                setGetGoldBoxActive(0);
                RaldaZoAdsHelper.Instance.ShowVideoAd(1006, (result, error, rewards) =>
                {
                    if (result)
                    {
                        int reward = 0;
                        // If rewards does not parse, reward stays 0 and the gold box still opens
                        // with 0.
                        int.TryParse(rewards, out reward);
                        GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                        UIGoldBox uigb = GetUIManager.OpenUI<UIGoldBox>("UIGoldBox");
                        // The callback reopens this screen and runs Reset again. Save and
                        // ReportScore repeat, but the best was already updated, so the new-best
                        // panel stays hidden.
                        uigb.Reset(reward, delegate ()
                        {
                            GetUIManager.OpenUI<UIResult>("UIResult").Reset();
                        });
                        RaldaZoAdsHelper.Instance.StatisticsGoldAdd(reward, 0, string.Empty);
                    }
                    else
                    {
                        GetUIManager.Alert().Show(error, null);
                    }
                });
            }
        }

        private void onCarBoxButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                // Same hand-off as the ad reward: this screen closes, and UICarBox gets a callback
                // that reopens and resets it.
                UICarBox uicb = GetUIManager.OpenUI("UICarBox").GetComponent<UICarBox>();
                uicb.Reset(delegate ()
                {
                    GetUIManager.OpenUI("UIResult").GetComponent<UIResult>().Reset();
                });
            }
        }

        /// <summary>
        /// Only dismisses the new-best panel; the rest of the screen stays as it is.
        /// </summary>
        private void onBackButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                pan_NewBestScore.SetActive(false);
            }
        }
        #endregion
    }
}
