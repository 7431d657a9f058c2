/*
 * Runs a networked match. It hooks TNet connection events, prepares the map, starts a 180
 * countdown with zero team scores, opens the match UI and spawns the local player's car at the
 * spawn point for its room slot. The host holds authority over time and scores: its one-second
 * tick lowers the countdown and broadcasts either the new value or game over. Score additions are
 * sent to the host, which broadcasts the totals from Update. Static fields hold the live player
 * list and the result snapshot taken at game over, so the results outlive this object.
 */
using TNet;
using UnityEngine;
using System.Collections;
using ELROREL.Core;
using ELROREL.Core.Manager;
using System;
using UnityEngine.SceneManagement;
using Assets.Game.Scripts.TNetGame.Game;
using Assets.Game.Scripts.TNetGame.Room;
using Assets.Game.Scripts.TNetGame.Game.Player;
using Assets.Game.Scripts.TNetGame.Enumeration;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Model;
using Assets.Game.Scripts.UI.TNetGame;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.TNetGame
{
    /// <summary>
    /// TNetGameManager是游戏逻辑业务的主入口,由房主进行逻辑的同步
    /// </summary>
    [RequireComponent(typeof(TNObject))]
    [AddComponentMenu("Game/TNetGame/TNetGameManager")]
    public class TNetGameManager : TNBehaviour
    {
        #region static
        /// <summary>
        /// 当前玩家所有的对象
        /// </summary>
        public static List<TNetPlayer> Players = new List<TNetPlayer>();

        private static Camera _MainCamera;
        /// <summary>
        /// Caches Camera.main. Unity's null check also treats a destroyed camera as null, so the
        /// camera is looked up again after a scene change.
        /// </summary>
        public static Camera MainCamera
        {
            get
            {
                if (_MainCamera == null)
                {
                    _MainCamera = Camera.main;
                }
                return _MainCamera;
            }
        }

        /// <summary>
        /// 游戏唯一实例，不对外提供
        /// </summary>
        protected static TNetGameManager Instance;

        /// <summary>
        /// 存储结果信息 - 玩家昵称
        /// </summary>
        public static string[] Nicknames;

        /// <summary>
        /// 存储结果信息 - 玩家得分
        /// </summary>
        public static int[] Scores;

        /// <summary>
        /// 存储结果信息 - 自己的下标
        /// </summary>
        public static int SelfIndex;

        /// <summary>
        /// 存储结果信息 - 红色方得分
        /// </summary>
        public static int TeamRedScore;

        /// <summary>
        /// 存储结果信息 - 蓝色方得分
        /// </summary>
        public static int TeamBlueScore;
        #endregion

        /// <summary>
        /// 相机控制管理器
        /// </summary>
        public TNetCameraManager cameraManager;

        /// <summary>
        /// 地图数据管理器
        /// </summary>
        public TNetMapManager mapManager;
        /// <summary>
        /// 游戏计时
        /// </summary>
        public TimerManager gameTimerManager = new TimerManager();

        /// <summary>
        /// 游戏规则
        /// </summary>
        public TNetGameMode gameMode;

        /// <summary>
        /// 是否暂停游戏
        /// </summary>
        public bool isPause;

        /// <summary>
        /// 游戏倒计时
        /// </summary>
        public int countdown;

        /// <summary>
        /// 是否要同步TNetGameManager
        /// </summary>
        public bool syncTNetGameManagerFlag = false;

        /// <summary>
        /// 红色队伍的分数
        /// </summary>
        public int scoreRedTeam = 0;

        /// <summary>
        /// 蓝色队伍的分数
        /// </summary>
        public int scoreBlueTeam = 0;

        /// <summary>
        /// 弹出提示回调
        /// </summary>
        public System.Action<string> onAlert;

        /// <summary>
        /// 退出回调 - 用于客户端还未关闭就切换场景时的清理操作
        /// </summary>
        public System.Action onDestroy;

        /// <summary>
        /// 同步倒计时时调用
        /// </summary>
        public System.Action<int> onUpdateCountdown;

        protected void Awake()
        {
            // The most recently woken manager becomes the instance that all static helpers use.
            Instance = this;

            TNManager.onError += OnError;
            TNManager.onDisconnect += OnDisconnect;
            TNManager.onPlayerJoin += OnPlayerJoin;
            TNManager.onJoinChannel += OnJoinChannel;
            TNManager.onLeaveChannel += OnLeaveChannel;

            // Totals the spawn weights before any spawn point is requested in Start.
            mapManager.Init();

            // Every 64 seconds unused assets are released.
            gameTimerManager.Regist(t =>
            {
                Resources.UnloadUnusedAssets();
            }, 64, -1);
            // tick runs on every client, but only the host acts inside it.
            gameTimerManager.Regist(tick, 1, -1);

            gameMode = TNetRoomManager.GameMode;

            isPause = false;
            countdown = 180;
            scoreRedTeam = scoreBlueTeam = 0;

            gbb.GetUIManager.SwitchScene().Play(1);
            gbb.GetUIManager.OpenUI<UITNetGame>("TNetGame/UITNetGame").Reset(this);
        }

        /// <summary>
        /// Slot 1 maps to spawn index 0. A slot of 0 gives index -1 and a slot of 5 gives index 4;
        /// both are out of range for four points, so the map center is used instead.
        /// </summary>
        protected IEnumerator Start()
        {
            while (TNManager.isJoiningChannel)
            {
                yield return null;
            }

            //用TNet实现的新的实例化方法
            //方案：TNObject负责监听TNet实例化其他客户端实例化，并且本地客户端也实例化且获取控制权，
            //同时用RCC调用真正的方法创建对象，之后的操作由编号为0的TNObject服务处理

            PositionPoint pp = mapManager.GetPlayerBuildPointByIndex(TNetRoomPlayer.MySlot - 1);//玩家的出生点

            //玩家的出生坐标
            Vector3 position = pp.position;
            position.y += 6;//放在地图上面
            //玩家的出生角度
            Vector3 angle = pp.angle;

            CarModel model = GlobalRes.Instance.GetCarModel(TNetRoomPlayer.MySelectCarID);
            string path = "TNetGame/Car/" + model.path_TNet;
            // Every client runs RCC_CreateTNetPlayer with the prefab loaded from this path plus
            // the position and angle.
            TNManager.Instantiate(tno.channelID, "RCC_CreateTNetPlayer", path, false, position, angle);
        }

        protected void OnDestroy()
        {
            // The TNManager events are static, so each handler added in Awake is removed here to
            // stop calls into a destroyed manager.
            TNManager.onError -= OnError;
            TNManager.onDisconnect -= OnDisconnect;
            TNManager.onPlayerJoin -= OnPlayerJoin;
            TNManager.onJoinChannel -= OnJoinChannel;
            TNManager.onLeaveChannel -= OnLeaveChannel;

            if (onDestroy != null)
            {
                onDestroy.Invoke();
            }
        }

        protected void Update()
        {
            if (!isPause)
            {
                // While paused the timers stop, so neither the countdown nor the 64-second unload
                // advances; the score sync below still runs.
                gameTimerManager.Update(Time.deltaTime);
            }
            syncTNetGameManager();
        }

        #region Host & Client

        /// <summary>
        /// 错误处理
        /// </summary>
        protected void OnError(string msg)
        {
            Debuger.Log("[TNetGameManager]:OnError:" + msg);

            if (onAlert != null)
            {
                onAlert.Invoke(msg);
            }

            gbb.GetUIManager.SwitchScene().Play(1);
        }

        protected void OnDisconnect()
        {
            Debuger.Log("[TNetGameManager]:OnDisconnect");

            // The lobby scene is loaded from the callback given to the scene transition.
            gbb.GetUIManager.SwitchScene().Play(0, () =>
            {
                SceneManager.LoadScene("tnet-lobby");
            });
        }

        protected void OnPlayerJoin(int channelID, TNet.Player p)
        {
            Debuger.Log("[TNetGameManager]:OnPlayerJoin: player=" + p.id + " channelID=" + channelID);
        }

        protected void OnJoinChannel(int channelID, bool success, string message)
        {
            Debuger.Log("[TNetGameManager]:OnJoinChannel: channelID=" + channelID + " success=" + success + message);

            // Without UDP all traffic goes over TCP, so TCP no-delay is turned on while in a
            // channel and turned off again on leaving.
            if (success && !TNManager.canUseUDP)
            {
                TNManager.noDelay = true;
            }
        }

        protected void OnLeaveChannel(int channelID)
        {
            Debuger.Log("[TNetGameManager]:OnLeaveChannel: channelID=" + channelID);
            if (!TNManager.canUseUDP)
            {
                TNManager.noDelay = false;
            }
        }

        #endregion

        #region RCC
        /// <summary>
        /// Called on each client to build the spawned player. The prefab must have TNetPlayer on
        /// its root, and the controller's GameObject is what gets returned to TNet. The spawn
        /// effect and sound play locally on every client.
        /// </summary>
        [RCC]
        public static GameObject RCC_CreateTNetPlayer(GameObject prefab, Vector3 position, Vector3 angle)
        {
            //创建
            GameObject go = (GameObject)Instantiate(prefab, position, Quaternion.Euler(angle));
            TNetPlayer tnetPlayer = go.GetComponent<TNetPlayer>();

            Instantiate(GlobalRes.Instance.Effect_BrushPlayer, position, Quaternion.identity);
            gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_BrushPlayer, 1);

            return tnetPlayer.controller.myGameObject;
        }
        #endregion

        #region RFC

        [RFC]
        public void RFC_SetIsPause(bool isPause)
        {
            this.isPause = isPause;
        }

        /// <summary>
        /// RFC方法：其他客户端同步房主的时间
        /// </summary>
        [RFC]
        public void RFC_SetCountdown(int countdown)
        {
            this.countdown = countdown;
            //回调
            if (onUpdateCountdown != null)
            {
                // Updates the countdown display through the callback; with no listener, only the
                // field changes.
                onUpdateCountdown.Invoke(countdown);
            }
        }

        /// <summary>
        /// 游戏结束
        /// </summary>
        [RFC]
        public void RFC_GameOver()
        {
            // Pausing stops the timers, so on the host tick is not called again after game over.
            isPause = true;

            // Each client takes the snapshot from its own Players list and scores.
            calculateResultData();

            gbb.GetUIManager.OpenUI<UITNetTimeOver>("TNetGame/UITNetTimeOver").Reset();
        }

        /// <summary>
        /// RFC方法：其他客户端同步两个队伍的分数
        /// </summary>
        [RFC]
        public void RFC_SyncTNetGameManager(int scoreRedTeam, int scoreBlueTeam)
        {
            // Clients overwrite their scores with the host's totals instead of adding to them.
            this.scoreRedTeam = scoreRedTeam;
            this.scoreBlueTeam = scoreBlueTeam;
        }

        /// <summary>
        /// RFC方法：红色队伍加分 - 只会在房主运行
        /// </summary>
        [RFC]
        public void RFC_RedTeamAddScore(int addition)
        {
            // Runs on the host. The broadcast is deferred to Update, so several additions in one
            // frame, say +1 and +2, go out as one sync carrying the new total.
            scoreRedTeam += addition;
            syncTNetGameManagerFlag = true;
        }

        /// <summary>
        /// RFC方法：蓝色队伍加分 - 只会在房主运行
        /// </summary>
        [RFC]
        public void RFC_BlueTeamAddScore(int addition)
        {
            scoreBlueTeam += addition;
            syncTNetGameManagerFlag = true;
        }
        #endregion

        private void joinRoomChannel()
        {
            gbb.GetUIManager.SwitchScene().Play(0, () =>
            {
                // Channel 1, the tnet-room level and the limit of 4 match the lobby's
                // ROOM_CHANNEL_ID and MAX_PLAYER_LIMIT.
                TNManager.JoinChannel(1, "tnet-room", false, 4, null, true);
            });
        }

        /// <summary>
        /// 计时器：倒计时同步
        /// </summary>
        private void tick(Timer timer)
        {
            // OthersSaved keeps the latest call on the server, so players who join mid-match still
            // receive the current countdown or the game over.
            if (TNManager.isHosting)
            {
                countdown--;
                // From 180 the host broadcasts 179 down to 0. The next tick reaches -1 and ends
                // the game, so the match lasts 181 ticks.
                if (countdown < 0)
                {
                    //自己
                    RFC_GameOver();
                    //广播
                    tno.Send("RFC_GameOver", Target.OthersSaved);
                }
                else
                {
                    //自己
                    RFC_SetCountdown(countdown);
                    //广播
                    tno.Send("RFC_SetCountdown", Target.OthersSaved, countdown);
                }
            }
        }

        /// <summary>
        /// 同步TNetGameManager的数据
        /// </summary>
        private void syncTNetGameManager()
        {
            //房主 - 是否要同步TNetGameManager
            if (TNManager.isHosting && syncTNetGameManagerFlag)
            {
                syncTNetGameManagerFlag = false;
                //广播
                tno.Send("RFC_SyncTNetGameManager", Target.OthersSaved, scoreRedTeam, scoreBlueTeam);
                //*个人理解：因为快照是定时器，产生与下次同步的间隔时间，而且将来的数据会覆盖现在得数据。所以才有这个逻辑
            }
        }

        /// <summary>
        /// 计算游戏结果数据
        /// </summary>
        private void calculateResultData()
        {
            // A copy is sorted so the order of the live Players list is left untouched.
            List<TNetPlayer> temp = new List<TNetPlayer>();
            foreach (var item in Players)
            {
                temp.Add(item);
            }
            temp.Sort(UITNetGame.CompareTNetPlayerByScore);

            Nicknames = new string[temp.Count];
            Scores = new int[Nicknames.Length];
            for (int i = 0; i < Nicknames.Length; i++)
            {
                Nicknames[i] = temp[i].tno.owner.name;
                Scores[i] = temp[i].score;

                // If no listed player is local, SelfIndex keeps its value from the previous game.
                if (temp[i].IsMine())
                {
                    SelfIndex = i;
                }
            }
            TeamRedScore = scoreRedTeam;
            TeamBlueScore = scoreBlueTeam;
        }

        #region public
        /// <summary>
        /// 游戏结束后点击返回大厅，断开TNet连接 - 客户端和房主调用
        /// 此方法添加到返回大厅的按钮监听上
        /// </summary>
        public void DisconnectAndStopServer()
        {
            TNManager.Disconnect();
            // Also stops the local server when this process is running one, as the host does.
            if (TNServerInstance.isActive)
            {
                TNServerInstance.Stop();
            }
        }

        /// <summary>
        /// 游戏结束后点击再来一局，返回房间 - 客户端和房主调用 - 回调单个
        /// 此方法添加到再来一局的按钮监听上
        /// </summary>
        public void BackToRoom()
        {
            joinRoomChannel();
        }

        /// <summary>
        /// 点击开始
        /// </summary>
        public void Play()
        {
            // Any client can pause or resume. The call is saved on the server so later joiners get
            // the current state.
            RFC_SetIsPause(false);
            //广播
            tno.Send("RFC_SetIsPause", Target.OthersSaved, false);
        }

        /// <summary>
        /// 点击暂停
        /// </summary>
        public void Pause()
        {
            RFC_SetIsPause(true);
            //广播
            tno.Send("RFC_SetIsPause", Target.OthersSaved, true);
        }

        /// <summary>
        /// 添加玩家
        /// </summary>
        public static void AddPlayer(TNetPlayer player)
        {
            // Players is static, so entries persist across scene loads until RemovePlayer drops
            // them.
            Players.Add(player);
        }

        /// <summary>
        /// 移除玩家
        /// </summary>
        public static void RemovePlayer(TNetPlayer player)
        {
            Players.Remove(player);
        }

        /// <summary>
        /// 查找玩家
        /// </summary>
        public static TNetPlayer GetPlayer(int id)
        {
            // Matches by owner ID and returns the last matching entry, or null when no player has
            // that owner.
            for (int i = Players.Count - 1; i >= 0; i--)
            {
                if (Players[i].tno.ownerID == id)
                {
                    return Players[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 对外API 获取游戏实例
        /// </summary>
        public static TNetGameManager GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// 判断是否暂停
        /// </summary>
        public static bool IsPause()
        {
            if (Instance == null)
            {
                // With no running game, callers see the game as paused.
                return true;
            }
            return Instance.isPause;
        }

        /// <summary>
        /// 对外API 获取游戏规则
        /// </summary>
        public static TNetGameMode GetGameMode()
        {
            if (Instance != null)
            {
                return Instance.gameMode;
            }
            // MeleeMode is the fallback when no game exists.
            return TNetGameMode.MeleeMode;
        }

        /// <summary>
        /// 红色方得分
        /// </summary>
        public static void RedTeamAddScore(int addition)
        {
            if (Instance == null)
            {
                // Without a game instance the score is dropped. Otherwise the addition goes to the
                // host, which alone changes the totals.
                return;
            }
            //发送给房主
            Instance.tno.Send("RFC_RedTeamAddScore", Target.Host, addition);
        }

        /// <summary>
        /// 蓝色方得分
        /// </summary>
        public static void BlueTeamAddScore(int addition)
        {
            if (Instance == null)
            {
                return;
            }
            //发送给房主
            Instance.tno.Send("RFC_BlueTeamAddScore", Target.Host, addition);
        }
        #endregion
    }
}
