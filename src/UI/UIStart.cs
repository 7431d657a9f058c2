/*
 * Drives the start menu panel. Init hooks a release handler onto each button and a finished
 * handler onto the panel tween. Reset fills the localized labels, the gold count and the guide
 * arrows, asks the ad helper whether to show the reward button, and plays the In tween. Most
 * navigation buttons first play the Out tween and store an action. The tween-finished handler runs
 * that action once, and it closes this panel and opens the next one. Update keeps an arrow over
 * the player on screen, and Dispose undoes the subscriptions from Init.
 */
using System;
using UnityEngine;

using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Player;

using ELROREL.Core;
using ELROREL.Core.Manager;
using ELROREL.Core.Tool;

namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// UI开始
    /// </summary>
    [AddComponentMenu("Game/UI/UIStart")]
    public class UIStart : UIBase
    {
        /// <summary>
        /// Set only through Reset(PlayerObject); while it is null, Update leaves the arrow where it
        /// is.
        /// </summary>
        [HideInInspector]public PlayerObject                player;                     // 玩家对象
        public Transform                                    trans_Arrow;                // 箭头transform组件
        public UIPlayTween                                  playTween;                  // 动画播放组
        /// <summary>
        /// Pending action for the end of the Out tween; it is nulled after running, so the finish
        /// of an In tween does nothing.
        /// </summary>
        public Action                                       playTweenFinishedCallback;  // 动画播放完毕回调
        public UISprite                                     spr_Logo;                   // logo图片
        public UILabel                                      lab_Gold;                   // 金币文本
        public UILabel                                      lab_Settings;               // 设置文本
        public UILabel                                      lab_Select;                 // 选择文本
        public UILabel                                      lab_Ranking;                // 排行榜文本
        public UILabel                                      lab_Battle;                 // 对战文本
        public UILabel                                      lab_Play;                   // 开始游戏文本
        public UILabel                                      lab_Levels;                 // 关卡模式文本
        public UILabel                                      lab_Rewards;                // 奖励文本
        public GameObject                                   but_SelectCar;              // 选择车辆按钮
        public GameObject                                   but_RankingList;            // 排行榜按钮
        public GameObject                                   but_Sets;                   // 设置按钮
        public GameObject                                   but_Multiplayer;            // 联机/对战按钮
        public GameObject                                   but_Play;                   // 开始游戏按钮
        public GameObject                                   but_PlusGold;               // 增加金币按钮
        public GameObject                                   but_Levels;                 // 关卡模式按钮
        public GameObject                                   but_Rewards;                // 奖励按钮
        public GameObject                                   con_Rewards;                // 奖励
        public UIPlayTween                                  play_Rewards;               // 奖励动画
        public GameObject                                   eff_SelectCar;              // 选择车辆特效
        public GameObject                                   guid_Arrow;                 // 引导箭头
        public GameObject                                   guid_Arrow_SelectCar;       // 引导箭头（选择车辆）

        /// <summary>
        /// 初始化脚本
        /// </summary>
        public override void Init()
        {
            playTween.resetOnPlay = true;
            // The same handler runs when either the In or the Out group finishes; it only acts if
            // a callback is pending.
            playTween.onFinished.Add(new EventDelegate(onUIPlayTweenFinishedHandler));

            play_Rewards.resetOnPlay = true;

            // NGUI calls onPress with true on press and false on release; every handler below acts
            // only on false, that is on release.
            UIEventListener.Get(but_SelectCar).onPress      += onSelectCarButtonPressHandler;
            UIEventListener.Get(but_RankingList).onPress    += onRankingListButtonPressHandler;
            UIEventListener.Get(but_Sets).onPress           += onSetsButtonPressHandler;
            UIEventListener.Get(but_Multiplayer).onPress    += onMultiplayerButtonPressHandler;
            UIEventListener.Get(but_Play).onPress           += onPlayButtonPressHandler;
            UIEventListener.Get(but_PlusGold).onPress       += onPlusGoldButtonPressHandler;
            UIEventListener.Get(but_Levels).onPress         += onLevelsButtonPressHandler;
            UIEventListener.Get(but_Rewards).onPress        += onRewardsButtonPressHandler;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset(PlayerObject player)
        {
            this.player = player;
            // Stores the player, then runs the shared parameterless Reset.
            Reset();
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            // Labels are fetched again on each Reset, so a language change shows the next time the
            // panel is reset.
            lab_Settings.text = LanguageHelper.Instance.GetString("SETTINGS");
            lab_Select.text = LanguageHelper.Instance.GetString("SELECT");
            lab_Ranking.text = LanguageHelper.Instance.GetString("RANKING");
            lab_Battle.text = LanguageHelper.Instance.GetString("BATTLE");
            lab_Play.text = LanguageHelper.Instance.GetString("PLAY");
            lab_Levels.text = LanguageHelper.Instance.GetString("LEVELS");

            /// 显示金币
            onUpdateShowGoldHandler();

            /// 引导箭头: 0 指向开始游戏, 3 指向选择车辆
            guid_Arrow.SetActive(GameLocalDataHelper.Instance.data.guid < 1);
            // The two conditions exclude each other, so at most one arrow shows; guid values 1 and
            // 2 show neither.
            guid_Arrow_SelectCar.SetActive(GameLocalDataHelper.Instance.data.guid == 3);

            /// 视频广告奖励按钮
            RaldaZoAdsHelper.Instance.CheckIsShowAdButton(1001, setRewardsButtonActive);

            /// 播放进入动画
            playTween.tweenGroup = UIPlayTweenGroupType.In;
            // The finished handler runs after this In animation too, but it has nothing to do
            // unless a navigation callback was stored.
            playTween.Play(true);
        }

        /// <summary>
        /// Update is called per frame.
        /// </summary>
        void Update()
        {
            /// 世界坐标转换成ui坐标
            if(player != null) trans_Arrow.position = UIManager.WorldPositionToUIPosition(player.controller.myTransform.position, BaseGameMode.MainCamera);

            // Escape quits through the ads helper rather than closing this panel.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                /// 退出
                RaldaZoAdsHelper.Instance.Quit();
            }
        }

        /// <summary>
        /// 设置视频广告按钮状态
        /// </summary>
        /// <param name="status"></param>
        void setRewardsButtonActive(int status)
        {
            // status doubles as the reward amount: 0 or less hides the reward container, while 50
            // shows "+50" followed by the localized GOLD text and plays its animation.
            bool state = status > 0;
            if (con_Rewards != null) con_Rewards.SetActive(state);
            if (state && con_Rewards != null && play_Rewards != null)
            {
                lab_Rewards.text = "+" + status + LanguageHelper.Instance.GetString("GOLD");
                play_Rewards.Play(true);
            }
        }

        /// <summary>
        /// 更新显示金币
        /// </summary>
        void onUpdateShowGoldHandler()
        {
            lab_Gold.text = GameLocalDataHelper.Instance.data.gold.ToString();
        }

        /// <summary>
        /// Hands the real navigation to the end of the Out animation; pressing a second button
        /// before it finishes replaces the first pending action.
        /// </summary>
        void closeUIStartAndPlayTween(Action callback)
        {
            playTweenFinishedCallback = callback;
            playTween.tweenGroup = UIPlayTweenGroupType.Out;
            playTween.Play(true);
        }

        void onUIPlayTweenFinishedHandler()
        {
            // Runs the stored action once and then clears it, so later tween finishes do not
            // repeat the navigation.
            if(playTweenFinishedCallback != null)
            {
                playTweenFinishedCallback();
                playTweenFinishedCallback = null;
            }
        }

        void onSelectCarButtonPressHandler(GameObject go, bool state)
        {
            if (state == false)
            {
                // This panel closes before the next one opens, and each target panel is reset
                // after opening.
                closeUIStartAndPlayTween(() => {
                    gbb.GetUIManager.CloseUI(myGameObject);
                    gbb.GetUIManager.OpenUI("UISelectCar").GetComponent<UISelectCar>().Reset();
                });
            }
        }

        /// <summary>
        /// The leaderboard opens over this panel without the Out tween or closing it.
        /// </summary>
        void onRankingListButtonPressHandler(GameObject go, bool state)
        {
            if (state == false)
            {
                /// 显示排行榜
                SocialHelper.Instance.ShowLeaderBoard();
            }
        }

        void onSetsButtonPressHandler(GameObject go, bool state)
        {
            if (state == false)
            {
                closeUIStartAndPlayTween(() => {
                    gbb.GetUIManager.CloseUI(myGameObject);
                    gbb.GetUIManager.OpenUI("UISettings").GetComponent<UISettings>().Reset();
                });
            }
        }

        void onMultiplayerButtonPressHandler(GameObject go, bool state)
        {
            if (state == false)
            {
                /// 切换场景
                closeUIStartAndPlayTween(() => {
                                       // Three stages run in order: the Out tween, then the
                                       // scene-switch transition, and only at its end this panel
                                       // closes and the lobby scene loads.
                                       gbb.GetUIManager.SwitchScene().Play(0, () => {
                                           gbb.GetUIManager.CloseUI(myGameObject);
                                           LoadHelper.LoadScene("tnet-lobby", null);
                                       });
                });
            }
        }

        void onPlayButtonPressHandler(GameObject go, bool state)
        {
            if (state == false)
            {
                // The first Play press moves guide step 0 to 1, which hides the start arrow on the
                // next Reset; higher steps are left unchanged.
                if (GameLocalDataHelper.Instance.data.guid < 1)
                {
                    GameLocalDataHelper.Instance.data.guid = 1;
                }

                closeUIStartAndPlayTween(() => {
                    gbb.GetUIManager.CloseUI(myGameObject);
                    gbb.GetUIManager.OpenUI<UIClassicMode>("UIClassicMode").Reset();
                });
            }
        }

        /// <summary>
        /// The shop opens on top of this panel, with no Out tween and without closing it.
        /// </summary>
        void onPlusGoldButtonPressHandler(GameObject go, bool state)
        {
            if (state == false)
            {
                /// 打开商店并切换到金币界面
                gbb.GetUIManager.OpenUI<UIShop>("UIShop").SwitchUI(UIShopOpenType.Gold);
            }
        }

        void onLevelsButtonPressHandler(GameObject go, bool state)
        {
            if(state == false)
            {
                // Levels mode only shows a localized tip; nothing closes or opens.
                gbb.GetUIManager.Tips(LanguageHelper.Instance.GetString("Open soon"));
            }
        }

        void onRewardsButtonPressHandler(GameObject go, bool state)
        {
            if (state == false)
            {
                // Hides the reward button at once, so it cannot be pressed again while the ad
                // runs.
                setRewardsButtonActive(0);
                RaldaZoAdsHelper.Instance.ShowVideoAd(1001, (result, error, rewards) =>
                {
                    if (result)
                    {
                        int reward = 0;
                        // If rewards is not a valid integer, TryParse leaves reward at 0 and the
                        // flow continues with 0 gold.
                        int.TryParse(rewards, out reward);
                        gbb.GetUIManager.CloseUI(myGameObject);
                        // When the gold box finishes, UIStart is opened and reset again, this time
                        // through the parameterless Reset.
                        gbb.GetUIManager.OpenUI<UIGoldBox>("UIGoldBox").Reset(reward,()=> {
                            gbb.GetUIManager.OpenUI<UIStart>("UIStart").Reset();
                        });

                        /// 统计金币获取
                        RaldaZoAdsHelper.Instance.StatisticsGoldAdd(reward, 0, string.Empty);
                    }
                    else
                    {
                        // On failure this panel stays open and the error text is shown in an
                        // alert.
                        gbb.GetUIManager.Alert().Show(error, null);
                    }
                });
            }
        }

        /// <summary>
        /// 释放执行，关闭界面时执行。
        /// </summary>
        public override void Dispose()
        {
            // Removes the finished handler added in Init, along with any other handlers on that
            // list.
            playTween.onFinished.Clear();

            // Mirrors Init one for one; a later Init without this would add a second copy of each
            // handler.
            UIEventListener.Get(but_SelectCar).onPress      -= onSelectCarButtonPressHandler;
            UIEventListener.Get(but_RankingList).onPress    -= onRankingListButtonPressHandler;
            UIEventListener.Get(but_Sets).onPress           -= onSetsButtonPressHandler;
            UIEventListener.Get(but_Multiplayer).onPress    -= onMultiplayerButtonPressHandler;
            UIEventListener.Get(but_Play).onPress           -= onPlayButtonPressHandler;
            UIEventListener.Get(but_PlusGold).onPress       -= onPlusGoldButtonPressHandler;
            UIEventListener.Get(but_Levels).onPress         -= onLevelsButtonPressHandler;
            UIEventListener.Get(but_Rewards).onPress        -= onRewardsButtonPressHandler;
        }
    }
}
