/*
 * Runs one match as a Unity component. The static CreateGameMode adds the chosen mode subclass to
 * a shared object, spawns the person and three computers, and sets the flow to InitGame; StartGame
 * and EndGame move the flow on later. Each assignment to flow calls that stage's Enter hook, and
 * Update calls the current stage's Execute hook every frame after resolving the collision pairs
 * that players reported through PlayerCollision. Forces and respawns computed outside physics are
 * queued as actions and applied in the next FixedUpdate. Deaths go through DiePlayer, which spends
 * lives, offers a revive at zero lives or ends the game, then calls the subclass hooks PersonDeath
 * or ComputerDeath.
 */
namespace Assets.Game.Scripts.GameMode
{
    using Assets.Game.Scripts.Data;
    using Assets.Game.Scripts.Effect;
    using Assets.Game.Scripts.Item;
    using Assets.Game.Scripts.Map;
    using Assets.Game.Scripts.Model;
    using Assets.Game.Scripts.Player;
    using Assets.Game.Scripts.Player.Computer;
    using Assets.Game.Scripts.Player.Person;
    using Assets.Game.Scripts.UI;
    using DG.Tweening;
    using System.Collections.Generic;
    using UnityEngine;
    using ELROREL.Core;
    using ELROREL.Core.Manager;
    using ELROREL.Core.Tool;

    /// <summary>
    /// Subclasses supply one Enter and one Execute hook per flow stage. Awake writes the static
    /// Instance, so it refers to whichever mode woke last.
    /// </summary>
    public abstract class BaseGameMode : MonoBehaviour
    {
        /// <summary>
        /// Created on first read of GameModeObject. Every mode that CreateGameMode builds is added
        /// to this one object while it exists. Unity's overloaded == reports a destroyed object as
        /// null, so a new object is made after the old one is destroyed.
        /// </summary>
        private static GameObject _GameModeObject;
        /// <summary>
        /// Filled from Camera.main on first read, and filled again after the cached camera has been
        /// destroyed, because a destroyed camera compares equal to null.
        /// </summary>
        private static Camera _MainCamera;
        private static BaseGameMode _Instance;

        /// <summary>
        /// Written by CreateGameModeBySelect. OnDestroy reads it to tag the gold statistics with
        /// the mode number.
        /// </summary>
        public static GameModeType SelectGameModeType = GameModeType.EndlessMode;

        #region 属性

        public static GameObject GameModeObject
        {
            get
            {
                if (_GameModeObject == null)
                {
                    _GameModeObject = new GameObject("[GameMode]");
                }

                return _GameModeObject;
            }
        }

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
        /// Set only in Awake. The title UI callback in CreateGameMode starts the game through this
        /// property rather than through a local reference.
        /// </summary>
        public static BaseGameMode Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// 游戏暂停
        /// </summary>
        public bool isPause
        {
            get
            {
                return this._isPause;
            }
        }

        /// <summary>
        /// 游戏时间（秒）
        /// </summary>
        public int gameTime
        {
            get
            {
                return this._gameTime;
            }
        }

        /// <summary>
        /// 分数
        /// </summary>
        public int score
        {
            get
            {
                return this._score;
            }
        }

        /// <summary>
        /// 生命
        /// </summary>
        public int life
        {
            get
            {
                return this._life;
            }
        }

        /// <summary>
        /// 额外生命
        /// </summary>
        public int lifeAdditional
        {
            get
            {
                return _lifeAdditional;
            }
        }

        /// <summary>
        /// 碰撞信息
        /// </summary>
        public List<PlayerToPlayerCollisionInfo> collisionInfos
        {
            get
            {
                return _collisionInfos;
            }
        }

        /// <summary>
        /// 游戏流程
        /// </summary>
        public GameFlow flow
        {
            get
            {
                return _flow;
            }

            // Every assignment runs the Enter hook, even when the stage is unchanged. StartGame
            // and EndGame check the current stage first, so their Enter hooks run once per change.
            // Any value other than the three stages is stored without running a hook.
            set
            {
                Debuger.Log("[GameFlow]:Change======>" + value.ToString());
                // The field is stored before the hook runs, so an Enter hook that reads flow
                // already sees the new stage.
                _flow = value;

                switch (value)
                {
                    case GameFlow.InitGame:
                        this.InitGameEnter();
                        break;
                    case GameFlow.RunGame:
                        this.RunGameEnter();
                        break;
                    case GameFlow.EndGame:
                        this.EndGameEnter();
                        break;
                }
            }
        }

        #endregion 属性

        #region 变量

        /// <summary>
        /// 是否暂停
        /// </summary>
        [SerializeField]
        private bool _isPause;

        /// <summary>
        /// 游戏时间
        /// </summary>
        [SerializeField]
        private int _gameTime;

        /// <summary>
        /// 分数
        /// </summary>
        [SerializeField]
        private int _score;

        /// <summary>
        /// 生命
        /// </summary>
        [SerializeField]
        private int _life;

        /// <summary>
        /// 额外生命
        /// </summary>
        [SerializeField]
        private int _lifeAdditional;

        /// <summary>
        /// 游戏时计时器
        /// </summary>
        public TimerManager gameTimerManager = new TimerManager();

        /// <summary>
        /// 地图管理器
        /// </summary>
        public MapManager mapManager;

        /// <summary>
        /// 玩家列表
        /// </summary>
        public List<PlayerObject> players = new List<PlayerObject>();

        /// <summary>
        /// Set by CreateInitPlayer. CreateGameMode hands it to the camera manager, and DiePlayer
        /// checks whether its object is active before raising the angry value.
        /// </summary>
        public Person person;

        /// <summary>
        /// 游戏流程
        /// </summary>
        private GameFlow _flow;

        /// <summary>
        /// 直接开始游戏
        /// </summary>
        public static bool ImmediatelyStartGame = false;

        /// <summary>
        /// 物理行为列表 Physics/FixedUpdate
        /// </summary>
        private List<System.Action> _physicsActions = new List<System.Action>();

        /// <summary>
        /// 碰撞信息列表
        /// </summary>
        private List<PlayerToPlayerCollisionInfo> _collisionInfos = new List<PlayerToPlayerCollisionInfo>();

        #endregion 变量

        #region 流程

        /// <summary>
        /// Enter hooks run from the flow setter. The Execute hooks below run each frame from
        /// runGameFlow with Time.deltaTime, which is 0 while Pause holds timeScale at 0.
        /// </summary>
        public abstract void InitGameEnter();

        public abstract void RunGameEnter();

        public abstract void EndGameEnter();

        public abstract void InitGameExecute(float deltaTime);

        public abstract void RunGameExecute(float deltaTime);

        public abstract void EndGameExecute(float deltaTime);

        #endregion 流程

        #region 基础

        /// <summary>
        /// The mode starts paused with game time 0 and time scale 1. The timers registered here tick only where a
        /// subclass calls gameTimerManager.Update. Both shown modes do that only while running and
        /// not paused.
        /// </summary>
        private void Awake()
        {
            Debuger.Log("[BaseGameMode]:Awake======>");
            _Instance = this;
            _isPause = true;
            // Time.timeScale is global and survives scene changes, so a match that ended paused
            // would otherwise leave the new mode frozen.
            Time.timeScale = 1;
            _gameTime = 0;
            // Adds one per tick, so gameTime counts the seconds during which a subclass updates
            // this timer manager.
            gameTimerManager.Regist(t =>
            {
                _gameTime++;
            }, 1f, -1);

            // Every 60 timer seconds, Unity is asked to unload assets that nothing references any
            // more.
            gameTimerManager.Regist (t=> 
            {
                Resources.UnloadUnusedAssets();
            }, 60,-1);

            // 检测超过最大边界的PlayerObject
            gameTimerManager.Regist(checkPlayerOutMaxBoundary, 6, -1);

            // Items and the angry system are set up here because Update ticks the angry system
            // from the first frame on.
            ItemManager.Regist();
            Assets.Game.Scripts.GameLogicSystem.AngrySystem.Instance.Init();

            // The gold earned in this match starts at 0. OnDestroy reports it only if it is
            // positive.
            RaldaZoAdsHelper.InGameGoldAdd = 0;
        }


        private void Update()
        {
            // Per frame, the angry system ticks first, then the collision pairs collected since
            // the last frame are resolved, then the current stage's Execute hook runs.
            Assets.Game.Scripts.GameLogicSystem.AngrySystem.Instance.Tick();
            runCollisionInfos();
            runGameFlow(Time.deltaTime);
        }

        private void FixedUpdate()
        {
            // Rigidbody forces and placements queued during Update are applied here. While
            // timeScale is 0, Unity does not call FixedUpdate, so queued actions wait until Play
            // resumes time.
            runPhysicsActions();
        }

        private void OnDestroy()
        {
            // Clears the timers registered by Awake and by the subclass Enter hooks, and disposes
            // the angry system that Awake initialised.
            gameTimerManager.RemoveAll();
            Assets.Game.Scripts.GameLogicSystem.AngrySystem.Instance.Dispose();
            // The match's gold gain is sent once, with the selected mode's enum number as text.
            // The counter is then zeroed so the next mode starts from 0.
            if (RaldaZoAdsHelper.InGameGoldAdd > 0)
            {
                RaldaZoAdsHelper.Instance.StatisticsGoldAdd(RaldaZoAdsHelper.InGameGoldAdd,1, ((int)SelectGameModeType).ToString());
                RaldaZoAdsHelper.InGameGoldAdd = 0;
            }
        }

        /// <summary>
        /// 运行游戏流程
        /// </summary>
        private void runGameFlow(float deltaTime)
        {
            // The switch is evaluated once, so a flow change made inside a hook takes effect from
            // the next frame.
            switch (_flow)
            {
                case GameFlow.InitGame:
                    this.InitGameExecute(deltaTime);
                    break;

                case GameFlow.RunGame:
                    this.RunGameExecute(deltaTime);
                    break;

                case GameFlow.EndGame:
                    this.EndGameExecute(deltaTime);
                    break;
            }
        }

        /// <summary>
        /// 运行物理行为
        /// </summary>
        private void runPhysicsActions()
        {
            if (_physicsActions.Count > 0)
            {
                // Runs the queued actions newest first within one FixedUpdate, then empties the
                // queue.
                for (int i = _physicsActions.Count - 1; i >= 0; i--)
                {
                    _physicsActions[i].Invoke();
                }

                _physicsActions.Clear();
            }
        }

        /// <summary>
        /// 运行碰撞信息
        /// </summary>
        private void runCollisionInfos()
        {
            if (_collisionInfos.Count > 0)
            {
                // Each pair is handled once per frame, in reverse order. The list is cleared
                // afterwards, so collisions reported later start a new batch. The loop walks a
                // copy, because OpenAngryOperation removes the person's pairs from the list while
                // it runs; a pair removed that way is skipped.
                PlayerToPlayerCollisionInfo[] infos = _collisionInfos.ToArray();
                for (int i = infos.Length - 1; i >= 0; i--)
                {
                    if (_collisionInfos.Contains(infos[i]))
                    {
                        calculatePlayerToPlayerCollision(infos[i]);
                    }
                }

                _collisionInfos.Clear();
            }
        }

        #endregion 基础

        #region 计算 衍生方法

        /// <summary>
        /// 计算玩家碰撞
        /// </summary>
        /// <param name="ci"></param>
        private void calculatePlayerToPlayerCollision(PlayerToPlayerCollisionInfo ci)
        {
            // Only when the angry value equals exactly 100 and the person is in the pair does the
            // collision open the angry operation. That case skips the knockback, sound and effects
            // below.
            if (Assets.Game.Scripts.GameLogicSystem.AngrySystem.Instance.currentAngryValue == 100)
            {
                if(ci.playerA is Person || ci.playerB is Person)
                {
                    Assets.Game.Scripts.GameLogicSystem.AngrySystem.Instance.OpenAngryOperation();
                    return;
                }
            }

            // A squared relative speed above 10 means a speed above about 3.16 units per second.
            // Slower contacts produce no force, sound or effect.
            if (ci.collisionA.relativeVelocity.sqrMagnitude > 10)
            {
                // The push waits for FixedUpdate, and by then either player, its controller or its
                // rigidbody may be gone, hence the checks. Each car receives a force of 500 along
                // the normalized relative velocity of its own collision record.
                RegistPhysicsAction(() =>
                {
                    if (ci.playerA == null || ci.playerB == null || ci.playerA.controller == null || ci.playerB.controller == null ||
                        ci.playerA.controller.myRigidbody == null || ci.playerB.controller.myRigidbody == null)
                    {
                        return;
                    }
                    ci.playerA.controller.myRigidbody.AddForce(ci.collisionA.relativeVelocity.normalized * 500);
                    ci.playerB.controller.myRigidbody.AddForce(ci.collisionB.relativeVelocity.normalized * 500);
                });

                // The volume is drawn between 0.6 and 1 for each hit.
                gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Collision, gbb.GetRandomPitch(0.2f), Random.Range(0.6f, 1f));

                // A big hit needs a squared relative speed at or above playerA's maxSQRVelocity
                // and a 10% roll. For example, with maxSQRVelocity 100, a relative speed of 10
                // qualifies for the roll. The effect appears at collisionA's first contact point
                // and takes A's or B's main colour with even odds.
                if (ci.collisionA.relativeVelocity.sqrMagnitude >= ci.playerA.maxSQRVelocity && Random.value < 0.1f)
                {
                    Instantiate(GlobalRes.Instance.Effect_CollisionBig, ci.collisionA.contacts[0].point, Quaternion.identity)
                        .GetComponent<CarPart>().SetColor(((Random.value < 0.5f) ? ci.playerA : ci.playerB).controller.mainColor);

                    // The camera shakes only for big hits in which the person takes part.
                    if ((ci.playerA is Person) || (ci.playerB is Person))
                    {
                        mapManager.cameraManager.Shake(0.6f);
                    }
                }
                else
                {
                    Instantiate(GlobalRes.Instance.Effect_Collision, ci.collisionA.contacts[0].point, Quaternion.identity);
                }

                // Each computer in the pair rolls its own 10% chance, so a pair of two computers
                // may both show the expression.
                this.setComputerCollisionExpression(ci.playerA);
                this.setComputerCollisionExpression(ci.playerB);
            }
        }

        /// <summary>
        /// 设置ai碰撞表情
        /// </summary>
        /// <param name="player"></param>
        private void setComputerCollisionExpression(PlayerObject player)
        {
            if ((player is Computer) && Random.value < 0.1f)
            {
                player.PlayExpression(ExpressionType.Angry);
            }
        }

        /// <summary>
        /// 检测玩家超出边界
        /// </summary>
        private void checkPlayerOutMaxBoundary(Timer t)
        {
            // Runs every 6 timer seconds from Awake's registration. Walking from the end keeps the
            // loop valid when DiePlayer removes a computer from players. A rigidbody whose squared
            // distance from the origin is 1,000,000 or more, that is 1000 units, counts as a
            // death. Inactive objects are skipped.
            PlayerObject player = null;
            for (int i = players.Count - 1; i >= 0; i--)
            {
                player = players[i];
                if (player.controller.myGameObject.activeSelf)
                {
                    if (player.controller.myRigidbody.position.sqrMagnitude >= 1000000)//1000m
                    {
                        this.DiePlayer(player);
                    }
                }
            }
        }

        #endregion 计算 方法

        #region 对外方法

        /// <summary>
        /// 设置分数
        /// </summary>
        /// <param name="s"></param>
        public void SetScore(int s)
        {
            // Replaces the score rather than adding to it, so callers pass the new total.
            _score = s;
            UIGame.CheckBestScore(_score);
        }

        /// <summary>
        /// 设置生命
        /// </summary>
        /// <param name="l"></param>
        public void SetLife(int l)
        {
            // A negative life, such as the -1 that DestroyMode sets, makes DiePlayer respawn the
            // person without limit.
            _life = l;
            UIGame.SetHearts(_life);
        }

        /// <summary>
        /// 设置额外生命
        /// </summary>
        /// <param name="la"></param>
        public void SetLifeAdditional(int la)
        {
            // Extra lives are spent only in DiePlayer, one per death at zero lives, and each one
            // spent opens one revive offer.
            _lifeAdditional = la;
        }

        public void StartGame()
        {
            // A call while the game is already running does nothing, so RunGameEnter runs once per
            // start. The call also unpauses and switches the camera to follow the player.
            if (this.flow != GameFlow.RunGame)
            {
                this.flow = GameFlow.RunGame;
                this.Play();
                this.mapManager.cameraManager.SetCameraActiveMode(CameraActiveMode.FollowPlayer);
            }
        }

        public void EndGame()
        {
            // Marks the game paused without changing timeScale. The result UI opens one second
            // later through the global time manager's timer rather than gameTimerManager, which
            // neither shown mode updates once the flow leaves RunGame.
            if (this.flow != GameFlow.EndGame)
            {
                this.flow = GameFlow.EndGame;
                this._isPause = true;

                UIGame.ShowUIGame();
                this.mapManager.cameraManager.SetCameraActiveMode(CameraActiveMode.None);
                // games is incremented before the callback reads it, so a value of 1 means this is
                // the first counted game. That game opens UIGoldBox first and the result screen
                // after it; later games open UIResult directly.
                GameLocalDataHelper.Instance.data.games += 1;

                gbb.GetTimeManager.timerManager.Regist( t =>
                {
                    UIGame.DestroyUIGame();

                    if (GameLocalDataHelper.Instance.data.games == 1)
                    {
                        gbb.GetUIManager.OpenUI<UIGoldBox>("UIGoldBox").Reset(300, () =>
                        {
                            gbb.GetUIManager.OpenUI("UIResult").GetComponent<Assets.Game.Scripts.UI.UIResult>().Reset();
                        });
                    }
                    else
                    {
                        gbb.GetUIManager.OpenUI("UIResult").GetComponent<Assets.Game.Scripts.UI.UIResult>().Reset();
                    }
                }, 1);
            }
        }

        public void Play()
        {
            // Pause sets timeScale to 0, which also makes Time.deltaTime 0 and stops FixedUpdate.
            // Play restores both.
            Time.timeScale = 1;
            _isPause = false;
        }

        public void Pause()
        {
            Time.timeScale = 0;
            _isPause = true;
        }

        public T GetGameMode<T>() where T : BaseGameMode
        {
            // Returns null when this mode is not a T, as the as operator does.
            return this as T;
        }

        /// <summary>
        /// 注册物理行为
        /// </summary>
        /// <param name="action"></param>
        public void RegistPhysicsAction(System.Action action)
        {
            // Null actions are dropped, so runPhysicsActions can invoke each entry without a
            // check.
            if (action != null)
            {
                _physicsActions.Add(action);
            }
        }

        /// <summary>
        /// 玩家碰撞
        /// </summary>
        /// <param name="playerA"></param>
        /// <param name="playerB"></param>
        /// <param name="collisionA"></param>
        public void PlayerCollision(PlayerObject playerA, PlayerObject playerB, Collision collisionA)
        {
            // Only playerB is checked for null. playerB records playerA as its last hitter, and
            // DiePlayer reads that record to credit kills.
            if (playerB == null)
            {
                return;
            }

            playerB.SetLastCollisionPlayer(playerA, 3f);

            // A pair already queued since the last Update is merged through
            // MergePlayerCollisionInfo instead of being added again, so runCollisionInfos handles
            // each pair once per frame.
            bool isFind = false;
            for (int i = _collisionInfos.Count - 1; i >= 0; i--)
            {
                if (_collisionInfos[i].ContainsPlayers(playerA, playerB))
                {
                    isFind = true;
                    _collisionInfos[i].MergePlayerCollisionInfo(playerA, collisionA);
                    return;
                }
            }

            if (!isFind)
            {
                PlayerToPlayerCollisionInfo ci = new PlayerToPlayerCollisionInfo();
                ci.playerA = playerA;
                ci.playerB = playerB;
                ci.collisionA = collisionA;
                _collisionInfos.Add(ci);
            }
        }

        /// <summary>
        /// 指定点范围内是否存在玩家
        /// </summary>
        /// <param name="position"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public bool ContainsPlayerInThePointRange(Vector3 position, float radius)
        {
            // Distance is measured on the ground plane using x and z only, so height is ignored.
            // For example, a car 5 units straight above the point is inside any radius of 0 or
            // more.
            Vector2 pointA = new Vector2(position.x, position.z);
            float sqrRadius = radius * radius;

            PlayerObject player = null;
            for (int i = players.Count - 1; i >= 0; i--)
            {
                player = players[i];
                if ((new Vector2(player.controller.myRigidbody.position.x, player.controller.myRigidbody.position.z) - pointA).sqrMagnitude <= sqrRadius)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 获取所有可以碰撞的玩家
        /// </summary>
        /// <returns></returns>
        public List<PlayerObject> GetCanCollisionPlayers()
        {
            // Builds a new list, in reverse order of players, that holds only those for which
            // IsCanCollision is true. It is empty when none qualify.
            List<PlayerObject> playerList = new List<PlayerObject>();
            for (int i = players.Count - 1; i >= 0; i--)
            {
                if (players[i].IsCanCollision())
                {
                    playerList.Add(players[i]);
                }
            }

            return playerList;
        }

        /// <summary>
        /// 获取指定范围内的所有玩家
        /// </summary>
        /// <param name="position"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public List<PlayerObject> GetPlayersInTheRange(Vector3 position, float radius)
        {
            List<PlayerObject> playerList = new List<PlayerObject>();
            float sqrRadius = radius * radius;

            PlayerObject player = null;
            for (int i = players.Count - 1; i >= 0; i--)
            {
                player = players[i];
                // Unlike ContainsPlayerInThePointRange, this uses the full 3D distance, so height
                // counts.
                if ((player.controller.myRigidbody.position - position).sqrMagnitude <= sqrRadius)
                {
                    playerList.Add(player);
                }
            }

            return playerList;
        }

        /// <summary>
        /// 复活玩家
        /// </summary>
        /// <param name="player"></param>
        public void ResurrectionPlayer(PlayerObject player, float delay = 2)
        {
            // The player is released at once. After delay timer seconds (2 by default), the
            // respawn is queued as a physics action, so the rigidbody's pose and velocities are
            // set in FixedUpdate. The delay only passes while a subclass updates gameTimerManager.
            player.Release();
            gameTimerManager.Regist(t =>
            {
                RegistPhysicsAction(() => 
                {
                    player.Reset();
                    Vector3 position = GetRandomBrushPlayerPosition();
                    // The player is placed 6 units above the weighted spawn point, facing a random
                    // yaw from 0 to 360 degrees. Both velocities are zeroed so no motion carries
                    // over from before the death.
                    position.y += 6f;
                    player.controller.myRigidbody.position = position;
                    player.controller.myRigidbody.rotation = Quaternion.Euler(Vector3.up * Random.value * 360);
                    player.controller.myRigidbody.velocity = Vector3.zero;
                    player.controller.myRigidbody.angularVelocity = Vector3.zero;

                    Instantiate(GlobalRes.Instance.Effect_BrushPlayer, position, Quaternion.identity);
                    gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_BrushPlayer, 1, 1);

                });
            }, delay);
        }

        /// <summary>
        /// 玩家死亡
        /// </summary>
        /// <param name="player"></param>
        public void DiePlayer(PlayerObject player)
        {
            // Deaths after the game has ended are ignored, so later boundary checks or kills
            // cannot change lives, kill counts or deaths.
            if (this.flow == GameFlow.EndGame)
            {
                return;
            }

            if (player is Person)
            {
                GameLocalDataHelper.Instance.data.deaths += 1;
                player.Release();

                // With a negative life, the person respawns on every death and no life is counted.
                if (_life < 0)
                {
                    ResurrectionPlayer(player);
                }
                else
                {
                    // Example: life 2 becomes 1, which is still above 0, so the person respawns.
                    // Life 1 becomes 0 and falls into the zero-life branch.
                    if (_life > 0)
                    {
                        SetLife(_life - 1);
                    }

                    if (_life == 0)
                    {
                        if (_lifeAdditional > 0)
                        {
                            SetLifeAdditional(_lifeAdditional - 1);
                            // timeScale is held at 0 while the revive UI is shown. Every branch of
                            // the callback below calls Play, either before ending the game or
                            // after queuing the respawn.
                            Pause();
                            UIGame.HideUIGame();
                            // A result above 0 selects the ad revive. Otherwise, a gold revive is
                            // offered only when the player holds at least 100 gold.
                            RaldaZoAdsHelper.Instance.CheckIsShowAdButton(1004, (result) => 
                            {
                                if (result > 0)
                                {
                                    gbb.GetUIManager.OpenUI<UIAdsResurrection>("UIAdsResurrection").Reset(() =>
                                    {
                                        UIGame.ShowUIGame();
                                        SetLife(1);
                                        this.ResurrectionPlayer(player);
                                        Play();
                                    },() =>
                                    {
                                        Play();
                                        EndGame();
                                    });
                                }
                                else
                                {
                                    if (GameLocalDataHelper.Instance.data.gold >= 100)
                                    {
                                        gbb.GetUIManager.OpenUI("UIGoldResurrection").GetComponent<UIGoldResurrection>().Reset(() =>
                                        {
                                            // The 100 gold is deducted and saved only when the
                                            // revive is accepted. The revive then restores one
                                            // life.
                                            GameLocalDataHelper.Instance.data.gold -= 100;
                                            GameLocalDataHelper.Instance.Save();
                                            UIGame.ShowUIGame();
                                            SetLife(1);
                                            this.ResurrectionPlayer(player);
                                            Play();
                                            RaldaZoAdsHelper.Instance.StatisticsGoldUse(100, 1);
                                        }, () =>
                                        {
                                            Play();
                                            EndGame();
                                        });
                                    }
                                    else
                                    {
                                        Play();
                                        EndGame();
                                    }
                                }
                            });
                        }
                        else
                        {
                            // With no extra life left, the game ends at once and no revive is
                            // offered.
                            this.EndGame();
                        }
                    }
                    else
                    {
                        this.ResurrectionPlayer(player);
                    }
                }

                // Runs on every person death, including the one that ends the game, and before any
                // revive choice has been made.
                this.PersonDeath();
            }
            else
            {
                // A kill is credited only when the last car to hit this computer was the person
                // and the game is running. The angry value also rises only while the person's
                // object is active.
                if (player.lastCollisionPlayer != null && player.lastCollisionPlayer is Person && flow == GameFlow.RunGame)
                {
                    GameLocalDataHelper.Instance.data.kills += 1;
                    UIGame.CreateUIKillTips();
                    ItemManager.Instance.CreateGoldJarCounter();
                    if (person.controller.myGameObject.activeSelf)
                    {
                        Assets.Game.Scripts.GameLogicSystem.AngrySystem.Instance.AngryValueUp();
                    }
                }

                // A computer is removed from players and its object is destroyed. The person
                // instead stays in the list and is respawned. ComputerDeath then lets the subclass
                // refill the field.
                if (this.players.Contains(player))
                {
                    this.players.Remove(player);
                }

                player.Release();
                Destroy(player.controller.myGameObject);

                this.ComputerDeath();
            }
          
        }

        /// <summary>
        /// The base hooks do nothing. CollectionMode overrides ComputerDeath to spawn replacement
        /// computers.
        /// </summary>
        public virtual void PersonDeath()
        {

        }

        public virtual void ComputerDeath()
        {

        }

        /// <summary>
        /// 创建 [人+AI] 玩家
        /// </summary>
        public void CreateInitPlayer()
        {
            // Needs at least four brush points. Point 0 holds the person, added to players first
            // with a direction arrow linked to it, and points 1 to 3 each get a computer built
            // from the first AI model.
            int id = GetSelectCarID();

            UnityEngine.GameObject playerObj = Instantiate(GlobalRes.Instance.GetCarModel(id).prefab, mapManager.brushPlayerPoints[0].position, Quaternion.Euler(mapManager.brushPlayerPoints[0].eulerAngles));
            person = playerObj.AddComponent<Person>();
            person.Reset();
            players.Add(person);

            UnityEngine.GameObject directionArrowObj = Instantiate(GlobalRes.Instance.Prefab_DirectionArrow);
            directionArrowObj.GetComponent<DirectionArrow>().SetPerson(person);

            AIModel ai = GlobalRes.Instance.AIModels[0];
            CreateRandomComputer(mapManager.brushPlayerPoints[1].position, Quaternion.Euler(mapManager.brushPlayerPoints[1].eulerAngles), ai);
            CreateRandomComputer(mapManager.brushPlayerPoints[2].position, Quaternion.Euler(mapManager.brushPlayerPoints[2].eulerAngles), ai);
            CreateRandomComputer(mapManager.brushPlayerPoints[3].position, Quaternion.Euler(mapManager.brushPlayerPoints[3].eulerAngles), ai);
        }

        /// <summary>
        /// 创建随机车辆的AI电脑
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="ai"></param>
        /// <returns></returns>
        public Computer CreateRandomComputer(Vector3 position, Quaternion rotation, AIModel ai)
        {
            // The AI model's tuning values are copied onto the computer before Reset is called.
            // The computer is then appended to players, which the subclasses count before spawning
            // more.
            UnityEngine.GameObject playerObj = Instantiate(GlobalRes.Instance.GetRandomCarModel().prefab, position, rotation);

            Computer computer = playerObj.AddComponent<Computer>();
            computer.normalMass = ai.mass;
            computer.isNeedDiscoveryItem = ai.isNeedDiscoveryItem;
            computer.waitMinTime = ai.waitMinTime;
            computer.waitMaxTime = ai.waitMaxTime;
            computer.findMinTime = ai.findMinTime;
            computer.findMaxTime = ai.findMaxTime;
            computer.collisionMinTime = ai.collisionMinTime;
            computer.collisionMaxTime = ai.collisionMaxTime;


            computer.Reset();
            players.Add(computer);

            return computer;
        }

        /// <summary>
        /// 随机生成ai电脑
        /// </summary>
        /// <returns></returns>
        public Computer RandomBrushComputer(AIModel ai, bool isOpenSound = true)
        {
            // Spawns 6 units above a weighted spawn point with a random yaw, then shows the spawn
            // effect. The sound plays at volume 0.6 only when enabled, and each new computer gets
            // a gold jar.
            Vector3 position = GetRandomBrushPlayerPosition();
            position.y += 6f;
            Computer computer = CreateRandomComputer(position, Quaternion.Euler(Vector3.up * Random.value * 360), ai);

            Instantiate(GlobalRes.Instance.Effect_BrushPlayer, position, Quaternion.identity);
            if (isOpenSound)
            {
                gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_BrushPlayer, 1, 0.6f);
            }

            ItemManager.Instance.CreateGoldJar(computer);
            return computer;
        }

        /// <summary>
        /// 获取随机玩家生成位置
        /// </summary>
        /// <returns></returns>
        public Vector3 GetRandomBrushPlayerPosition()
        {
            // Weighted pick: w lies in 0..totalWeight-1. With weights 2,3 and total 5, w 0 to 1
            // gives point 0 and w 2 to 4 gives point 1, so a point with weight 0 is never picked.
            // If no running sum exceeds w, point 0 is kept.
            int w = Random.Range(0, mapManager.totalWeight);
            BrushPoint bp = mapManager.brushPlayerPoints[0];
            int t = 0;
            for (int i = 0; i < mapManager.brushPlayerPoints.Length; i++)
            {
                t += mapManager.brushPlayerPoints[i].weight;
                if (w < t)
                {
                    bp = mapManager.brushPlayerPoints[i];
                    break;
                }
            }

            // A uniform random offset inside a circle of the point's radius is added on x and z.
            // For example, radius 5 and a sample of (0.2, -0.4) shift the point by (1, 0, -2). y
            // keeps the point's own height.
            Vector2 range = Random.insideUnitCircle * bp.radius;
            Vector3 position = bp.position;
            position.x += range.x;
            position.z += range.y;
            return position;
        }

        #endregion 方法

        #region 静态方法

        /// <summary>
        /// 新建游戏模式
        /// </summary>
        /// <param name="gmt"></param>
        /// <param name="mapManager"></param>
        /// <returns></returns>
        public static BaseGameMode CreateGameMode(GameModeType gmt, MapManager mapManager)
        {
            // Unity runs Awake during AddComponent on an active object. So Instance and the base
            // timers already exist before the player is created and before InitGame's Enter hook
            // registers the mode's own timers.
            BaseGameMode mode = null;
            switch (gmt)
            {
                case GameModeType.EndlessMode:
                    mode = GameModeObject.AddComponent<EndlessMode>();
                    break;

                case GameModeType.DestroyMode:
                    mode = GameModeObject.AddComponent<DestroyMode>();
                    break;

                case GameModeType.CollectionMode:
                    mode = GameModeObject.AddComponent<CollectionMode>();
                    break;

                case GameModeType.OccupyMode:
                    mode = GameModeObject.AddComponent<OccupyMode>();
                    break;
            }

            mode.mapManager = mapManager;
            mode.CreateInitPlayer();
            mode.mapManager.cameraManager.player = mode.person;
            mode.mapManager.cameraManager.SetCameraActiveMode(CameraActiveMode.RotateAround);

            // Runs InitGameEnter, and the game stays in InitGame until StartGame is called. When
            // ImmediatelyStartGame is set, the title UI's callback calls it; otherwise the start
            // UI is opened with the person.
            mode.flow = GameFlow.InitGame;

            gbb.GetUIManager.SwitchScene().Play(1, () => 
            {
                if (ImmediatelyStartGame)
                {
                    gbb.GetUIManager.OpenUI<Assets.Game.Scripts.UI.UITitle>("UITitle").Play(() =>
                    {
                        Instance.StartGame();
                        gbb.GetUIManager.OpenUI<Assets.Game.Scripts.UI.UIGame>("UIGame").Reset();
                    });
                }
                else
                {
                    gbb.GetUIManager.OpenUI("UIStart").GetComponent<Assets.Game.Scripts.UI.UIStart>().Reset(mode.person);
                }
            });

            return mode;
        }

        /// <summary>
        /// 根据选择的模式创建
        /// </summary>
        /// <param name="mapManager"></param>
        public static BaseGameMode CreateGameModeBySelect(MapManager mapManager)
        {
            // The integer Random.Range excludes its maximum, so a random pick is one of the types
            // numbered 1 to 4. A random type is used whenever the game is not started immediately
            // or the selected id is 0.
            GameModeType type = (GameModeType)Assets.Game.Scripts.UI.UIClassicMode.SelectGameModeId;
            if (!ImmediatelyStartGame || (int)type == 0)
            {
                SelectGameModeType = (GameModeType)Random.Range(1, 5);
            }
            else
            {
                SelectGameModeType = type;
            }
            return CreateGameMode(SelectGameModeType, mapManager);
        }

        /// <summary>
        /// 根据选择的模式加载场景
        /// </summary>
        public static void LoadSceneBySelect(bool immediatelyStartGame = false)
        {
            ImmediatelyStartGame = immediatelyStartGame;
            gbb.GetUIManager.SwitchScene().Play(0, () =>
            {
                // SelectMapId counts from 1, so 1 is subtracted to get the model index. A random
                // map scene is loaded when that lookup returns null or the game is not started
                // immediately.
                var mapModel = GlobalRes.Instance.GetMapModel(Assets.Game.Scripts.UI.UIClassicMode.SelectMapId - 1);
                if (mapModel == null || !ImmediatelyStartGame)
                {
                    LoadHelper.LoadScene(GlobalRes.Instance.MapModels[Random.Range(0, GlobalRes.Instance.MapModels.Length)].sceneName);
                }
                else
                {
                    LoadHelper.LoadScene(mapModel.sceneName);
                }
            });
        }

        /// <summary>
        /// 获取玩家选择的汽车
        /// </summary>
        /// <returns></returns>
        public static int GetSelectCarID()
        {
            int selectCarID = GameLocalDataHelper.Instance.data.selectCarID;
            // The saved car is used when the car catalogue contains it. Otherwise, a random owned
            // car id is used, which requires ownedCarIDs to be non-empty.
            return GlobalRes.Instance.CarModelContains(selectCarID) ? selectCarID : GameLocalDataHelper.Instance.data.ownedCarIDs[Random.Range(0,GameLocalDataHelper.Instance.data.ownedCarIDs.Count)];
        }

        #endregion 静态方法
    }
}
