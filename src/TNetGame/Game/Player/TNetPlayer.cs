/*
 * Runs one networked vehicle in a TNet multiplayer match, driving it with a state machine, a
 * single active buff, physics input and remote procedure calls. Awake registers the player, resets
 * the tuning values and wires idle, movement, air, overturn, frozen and death states with their
 * transition tables, starting in the air state. Each physics step ticks the state machine and the
 * buff unless the game is paused, then the owning client periodically broadcasts score, state ID
 * and buff ID so remote copies mirror them. The owner reports collisions to the other player's
 * owner through RFC_Collision, which applies pushback and effects and records who hit whom so
 * AddScoreToLastCollisionPlayer can credit them later.
 */
using Assets.Game.Scripts.Effect;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.TNetGame.Enumeration;
using Assets.Game.Scripts.TNetGame.Game.Player.Buff;
using Assets.Game.Scripts.TNetGame.Game.Player.State;
using Assets.Game.Scripts.TNetGame.Room;
using Assets.Game.Scripts.UI.TNetGame;
using System.Collections;
using TNet;
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.Tool;

namespace Assets.Game.Scripts.TNetGame.Game.Player
{
    /// <summary>
    /// TNSyncRigidbody and TNObject are required because syncRigidbody, tno and every RFC call
    /// depend on them being on the same object.
    /// </summary>
    [AddComponentMenu("Game/TNetGame/Game/Player/TNetPlayer")]
    [RequireComponent(typeof(TNSyncRigidbody))]
    [RequireComponent(typeof(TNObject))]
    public class TNetPlayer : TNBehaviour
    {
        // 常量
        public const float NORMAL_MASS = 1f;//普通模式下载具的质量
        /// <summary>
        /// Compared against velocity.sqrMagnitude, so 100 caps speed at 10 units per second;
        /// IsTheGroundBelow also reuses it as its raycast length.
        /// </summary>
        public const float MAX_SQR_VELOCITY = 100f;//载具的速度平方上限
        /// <summary>
        /// Compared against the rigidbody's yaw angular velocity, which Unity reports in radians
        /// per second.
        /// </summary>
        public const float MAX_STEERING_VELOCITY = 3f;//载具转向速度上限
        /// <summary>
        /// Applied along local forward by AddRelativeForce on each input call; the negative
        /// backward value pushes the other way.
        /// </summary>
        public const float FORWARD_FORCE = 60f;//普通模式下前进的力
        public const float BACKWARD_FORCE = -30f;//普通模式下后退的力
        public const float STEERING_FORCE = 80f;//普通模式下转向的力
        
        // 静态
        public static TNetPlayer LocalPlayer;//本体

        // Public,Protected
        public UITNetGamePlayer ui;
        /// <summary>
        /// Cleared at the start of ProcessPlayerInput and set whenever an input method actually
        /// applies force or torque, so the rigidbody is only synced on steps with input.
        /// </summary>
        public bool syncRigidbodyFlag;//刚体同步标记，表示是否可以同步刚体的参数

        /// <summary>
        /// With the default 2, setSyncInterval yields intervals between 0.425 and 0.575 seconds;
        /// zero or below gives an interval of 0, so the owner sends on every physics step.
        /// </summary>
        public float syncPerSeconds = 2F;//每秒同步tnetplayer的次数

        // Private        
        private bool _syncImportant;//立即同步标志
        /// <summary>
        /// Seconds left until the next broadcast; counted down by syncTNetPlayer and forced to 0 by
        /// nextFrameSync.
        /// </summary>
        private float _syncInterval;//倒计时同步变量
        protected FSMSystem<StateBase, TransitionID, StateID> fsmSystem;
        private GlobalState _globalState;
        private IdleState _idleState;
        private MovementState _movementState;
        private AirState _airState;
        private OverturnState _overturnState;
        private FrozenState _frozenState;
        private DeathState _deathState;
        /// <summary>
        /// The single active buff, or null, which GetCurrentBuffID reports as BuffID.None.
        /// </summary>
        protected BuffBase buff;
        public TNetTeamColor team;
        public int score;
        public bool isFrozen;
        public bool isOutTheBoundary;
        private Controller _controller;
        private TNSyncRigidbody _syncRigidbody;
        [SerializeField]
        private bool _isOnTheGround;        
        /// <summary>
        /// Player credited by AddScoreToLastCollisionPlayer; it is cleared once
        /// _lastCollisionPlayerTimer reaches _lastCollisionPlayerDuration.
        /// </summary>
        private TNetPlayer _lastCollisionPlayer;
        private float _lastCollisionPlayerTimer;
        private float _lastCollisionPlayerDuration;
        /// <summary>
        /// The four current values start at the constants and are changed only by the buff Enter
        /// and Exit methods below.
        /// </summary>
        private float _currentMaxSQRVelocity;
        private float _currentForwardForce;
        private float _currentBackwardForce;
        private float _currentSteeringForce;        
        // 临时变量
        private float _tempForce;
        /// <summary>
        /// Scratch values reused by the input methods to avoid locals; they carry no meaning
        /// between calls.
        /// </summary>
        private float _tempSteering;
        private float _angleDifference;
        private float _angleThreshold;
        private float _angleIntensity;



        // 组件Getter
        public Controller controller
        {
            get
            {
                // Cached on first use; Unity's overloaded null check also makes a destroyed
                // component be fetched again.
                if (_controller == null)
                {
                    _controller = GetComponent<Controller>();
                }
                return _controller;
            }
        }
        public TNSyncRigidbody syncRigidbody
        {
            get
            {
                if (_syncRigidbody == null)
                {
                    _syncRigidbody = GetComponent<TNSyncRigidbody>();
                }
                return _syncRigidbody;
            }
        }

        // Public
        public bool isOnTheGround
        {
            get
            {
                return _isOnTheGround;
            }
        }

        //----------------------------------------------------------------------------
        //------------------------------Mono Callback---------------------------------
        //----------------------------------------------------------------------------
        protected void Awake()
        {
            // Paired with RemovePlayer in OnDestroy so the manager's player lookup stays in step
            // with live objects.
            TNetGameManager.AddPlayer(this);
            score = 0;
            _currentMaxSQRVelocity = MAX_SQR_VELOCITY;
            _currentForwardForce = FORWARD_FORCE;
            _currentBackwardForce = BACKWARD_FORCE;
            _currentSteeringForce = STEERING_FORCE;
            #region State
            // Each state lists the TransitionID it reacts to and the StateID it moves to;
            // PerformTransition looks these up.
            fsmSystem = new FSMSystem<StateBase, TransitionID, StateID>();

            if (_globalState == null)
            {
                _globalState = new GlobalState(this);
            }
            if (_idleState == null)
            {
                _idleState = new IdleState(this);
                // Every state except frozen and death can reach any of the other ground or air
                // states, and all but death can go to death when out of bounds.
                _idleState.AddTransition(TransitionID.OutTheBoundary, StateID.Death);
                _idleState.AddTransition(TransitionID.Frozen, StateID.Frozen);
                _idleState.AddTransition(TransitionID.MovingOnTheGround, StateID.Movement);
                _idleState.AddTransition(TransitionID.SleepingInTheAir, StateID.Overturn);
                _idleState.AddTransition(TransitionID.MovingInTheAir, StateID.Air);
            }
            if (_movementState == null)
            {
                _movementState = new MovementState(this);
                _movementState.AddTransition(TransitionID.OutTheBoundary, StateID.Death);
                _movementState.AddTransition(TransitionID.Frozen, StateID.Frozen);
                _movementState.AddTransition(TransitionID.SleepingOnTheGround, StateID.Idle);
                _movementState.AddTransition(TransitionID.MovingInTheAir, StateID.Air);
                _movementState.AddTransition(TransitionID.SleepingInTheAir, StateID.Overturn);
            }
            if (_airState == null)
            {
                _airState = new AirState(this);
                _airState.AddTransition(TransitionID.OutTheBoundary, StateID.Death);
                _airState.AddTransition(TransitionID.Frozen, StateID.Frozen);
                _airState.AddTransition(TransitionID.SleepingOnTheGround, StateID.Idle);
                _airState.AddTransition(TransitionID.MovingOnTheGround, StateID.Movement);
                _airState.AddTransition(TransitionID.SleepingInTheAir, StateID.Overturn);
            }
            if (_overturnState == null)
            {
                _overturnState = new OverturnState(this);
                _overturnState.AddTransition(TransitionID.OutTheBoundary, StateID.Death);
                _overturnState.AddTransition(TransitionID.Frozen, StateID.Frozen);
                _overturnState.AddTransition(TransitionID.SleepingOnTheGround, StateID.Idle);
                _overturnState.AddTransition(TransitionID.MovingOnTheGround, StateID.Movement);
                _overturnState.AddTransition(TransitionID.MovingInTheAir, StateID.Air);
            }
            if (_frozenState == null)
            {
                _frozenState = new FrozenState(this);
                _frozenState.AddTransition(TransitionID.OutTheBoundary, StateID.Death);
                // Frozen only leaves on Thaw, which always lands in idle, or on leaving the
                // boundary.
                _frozenState.AddTransition(TransitionID.Thaw, StateID.Idle);
            }
            if (_deathState == null)
            {
                // Death gets no transitions, so leaving it goes through SetCurrentStateID, as
                // ResetTNetPlayer does with the air state.
                _deathState = new DeathState(this);
            }
            fsmSystem.AddState(_idleState);
            fsmSystem.AddState(_movementState);
            fsmSystem.AddState(_airState);
            fsmSystem.AddState(_overturnState);
            fsmSystem.AddState(_frozenState);
            fsmSystem.AddState(_deathState);

            fsmSystem.globalState = _globalState;
            // Starting airborne matches ResetTNetPlayer, which also forces the air state.
            fsmSystem.currentState = _airState;
            #endregion
           
            // Every copy, local or remote, gets its own UI, which RFC_SyncTeam refreshes when the
            // team arrives.
            ui = UITNetGame.CreateUITNetGamePlayer(this);
        }

        protected IEnumerator Start()
        {
            // Ownership is not settled while the channel join is in progress, so the tno.isMine
            // check waits until it ends.
            while (TNManager.isJoiningChannel)
            {
                yield return null;
            }
            if (tno.isMine)
            {
                LocalPlayer = this;
                TNetGameManager.GetInstance().cameraManager.SetTarget(controller.myTransform);
                // Applies the team locally first, then sends it with OthersSaved so the server
                // keeps it for players who join later.
                RFC_SyncTeam((byte)TNetRoomPlayer.MyTeamColor);
                tno.Send("RFC_SyncTeam", Target.OthersSaved, (byte)TNetRoomPlayer.MyTeamColor);
                // Puts the local player in the air state and forces an immediate reliable
                // broadcast of its data.
                ResetTNetPlayer();
                Instantiate(GlobalRes.Instance.prefab_TNet_DirectionArrow).GetComponent<TNetDirectionArrow>().SetTNetPlayer(this);
            }
        }

        protected void OnDestroy()
        {
            TNetGameManager.RemovePlayer(this);
        }

        protected void FixedUpdate()
        {
            if (!TNetGameManager.IsPause())
            {
                // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so states
                // and buffs advance in physics time.
                fsmSystem.Update(Time.deltaTime);
                executeBuff(Time.deltaTime);//执行buff
            }
            // Runs even while paused, so remote copies keep receiving score, state and buff.
            syncTNetPlayer();
        }

        protected void OnCollisionEnter(Collision collision)
        {
            StateID currentStateID = GetCurrentStateID();
            // A dead player neither reports collisions nor triggers effects.
            if (currentStateID == StateID.Death)
            {
                return;
            }
            //先检查是否是LocalPlayer，其他都由LocalPlayer执行，确保数据和结果的统一性
            if (IsMine())
            {
                TNetPlayer tp = GetTNetPlayerFromCollision(collision);
                //碰撞处理
                if (tp != null && tp != this)
                {
                    // Sent to the owner of the other car, carrying this player's owner ID, the
                    // first contact point and the relative velocity, so the victim's own client
                    // applies the push.
                    tp.tno.Send("RFC_Collision", tp.tno.ownerID, tno.ownerID, collision.contacts[0].point, collision.relativeVelocity);
                }

            }
        }
        #region RFC
        [RFC]
        public void RFC_SyncTeam(byte team)
        {
            this.team = (TNetTeamColor)team;
            if (ui != null)
            {
                ui.UpdateTeam();
            }
        }

        [RFC]
        public void RFC_SyncTNetPlayer(int score, byte stateID, byte buffID)//远程同步tnetplayer的数据
        {
            this.score = score;
            StateID sid = (StateID)stateID;
            BuffID bid = (BuffID)buffID;
            // Only changes on a difference, so repeated syncs do not re-enter the same state or
            // rebuild the same buff.
            if (GetCurrentStateID() != sid)
            {
                SetCurrentStateID(sid);
            }
            if (GetCurrentBuffID() != bid)
            {
                SetCurrentBuffID(bid);
            }
        }

        [RFC]
        public void RFC_AddScore(int addition)
        {
            score += addition;
            if (IsMine())
            {
                UITNetGame.CreateUITNetKillTips();
            }
            // A score change is important, so the next sync goes out at once and reliably.
            nextFrameSync();//加速下一帧同步
        }

        [RFC]
        public void RFC_Scream(int index, float pitch, float volume)
        {
            // An out-of-range index from the network is ignored instead of throwing.
            if (index < 0 || index >= GlobalRes.Instance.Sound_Screams.Length)
            {
                return;
            }
            gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Screams[index], pitch, volume);
        }

        [RFC]
        public void RFC_Collision(int playerID, Vector3 collisionPosition, Vector3 relativeVelocity)
        {
            // Looks up the reporting player by the ID sent in RFC_Collision; if found, it is
            // credited for three seconds.
            TNetPlayer tp = TNetGameManager.GetPlayer(playerID);
            if (tp != null)
            {
                setLastCollisionPlayer(tp);
            }
            // Ignores light bumps: only a relative speed above about 3.16 (square above 10) has
            // any effect.
            if (relativeVelocity.sqrMagnitude > 10)
            {
                // Pushes with a fixed force of 800 against the normalized relative velocity, so
                // the push is the same size at any speed above the threshold.
                controller.myRigidbody.AddForce(relativeVelocity.normalized * -800);
                // A hit at relative speed 10 or more (square 100 or more) counts as big on a 90
                // percent chance; otherwise the small effect plays.
                bool isBig = relativeVelocity.sqrMagnitude >= MAX_SQR_VELOCITY && UnityEngine.Random.value > 0.1F;
                if (isBig)
                {
                    //镜头震动
                    TNetGameManager.GetInstance().cameraManager.Shake(0.6F);

                    //全屏广播
                    RFC_EffectHardCollision(collisionPosition, controller.mainColor);
                    // Plays the effect locally, then sends it to everyone else with SendQuickly,
                    // so other clients may miss a copy.
                    tno.SendQuickly("RFC_EffectHardCollision", Target.Others, collisionPosition, controller.mainColor);
                }
                else
                {
                    RFC_EffectCollision(collisionPosition);
                    tno.SendQuickly("RFC_EffectCollision", Target.Others, collisionPosition);
                }
            }
        }

        [RFC]
        public void RFC_GetBuff(byte buffID)
        {
            // Buffs picked up while dead are dropped.
            if (GetCurrentStateID() != StateID.Death)
            {
                BuffID bid = (BuffID)buffID;
                SetCurrentBuffID(bid);
            }
        }
        [RFC]
        public void RFC_GetDebuff(byte buffID, int playerID)
        {
            if (GetCurrentStateID() != StateID.Death)
            {
                BuffID bid = (BuffID)buffID;
                TNetPlayer tp = TNetGameManager.GetPlayer(playerID);
                if (tp != null)
                {
                    // A debuff credits its sender for six seconds, twice the three-second default
                    // used for collisions.
                    setLastCollisionPlayer(tp, 6F);
                }
                SetCurrentBuffID(bid);
            }
        }


        [RFC]
        public void RFC_EffectCollision(Vector3 position)
        {
            gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Collision, gbb.GetRandomPitch(0.2F), 0.5F);
            GameObject.Instantiate(GlobalRes.Instance.Effect_Collision, position, Quaternion.identity);
        }

        [RFC]
        public void RFC_EffectHardCollision(Vector3 position, Color color)
        {
            gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Collision, gbb.GetRandomPitch(0.2F), 0.5F);
            GameObject effect = GameObject.Instantiate(GlobalRes.Instance.Effect_CollisionBig, position, Quaternion.identity);
            // Tints the big collision effect with the color sent from the hit car's controller.
            CarPart cp = effect.GetComponent<CarPart>();
            cp.SetColor(color);
        }

        [RFC]
        public void RFC_EffectBrush(Vector3 position)
        {
            GameObject.Instantiate(GlobalRes.Instance.Effect_BrushPlayer, position, Quaternion.identity);
            gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_BrushPlayer, 1F, 1F);
        }
        #endregion

        private void setSyncInterval()//设置同步间隔时间
        {
            // Random jitter of 0.85 to 1.15 on the base period of 1/syncPerSeconds, so clients do
            // not all send in the same step.
            _syncInterval = UnityEngine.Random.Range(0.85F, 1.15F) * (syncPerSeconds > 0 ? 1F / syncPerSeconds : 0);
        }
        private void nextFrameSync()//下一帧同步
        {
            // A zero interval makes the next syncTNetPlayer call send, and the flag makes that
            // send reliable.
            _syncInterval = 0;
            _syncImportant = true;
        }
        private void syncTNetPlayer()//同步tnetplayer的数据
        {
            // Only the owner broadcasts; remote copies receive data through RFC_SyncTNetPlayer.
            if(IsMine())
            {
                if (_syncInterval <= 0)
                {
                    setSyncInterval();
                    if (_syncImportant)
                    {
                        _syncImportant = false;
                        // Important updates go through Send, routine ones through SendQuickly;
                        // both use OthersSaved, so the server keeps the latest values for late
                        // joiners.
                        tno.Send("RFC_SyncTNetPlayer", Target.OthersSaved, score, (byte)GetCurrentStateID(), (byte)GetCurrentBuffID());
                    }
                    else
                    {
                        tno.SendQuickly("RFC_SyncTNetPlayer", Target.OthersSaved, score, (byte)GetCurrentStateID(), (byte)GetCurrentBuffID());
                    }
                }
                else
                {
                    // Counts down only between sends; when a send happens, the interval is
                    // refilled, not decremented.
                    _syncInterval -= Time.deltaTime;
                }
            }
        }

        //----------------------------------------------------------------------------
        //------------------------------Player Input----------------------------------
        //----------------------------------------------------------------------------
        private void processButton()
        {
            // Cleared every call, so releasing a key stops the push on the next step.
            _tempForce = _tempSteering = 0;
            // Up wins over down and left over right when both are held.
            if (TNetInput.KEY_UP)
            {
                _tempForce = _currentForwardForce;
            }
            else if (TNetInput.KEY_DOWN)
            {
                _tempForce = _currentBackwardForce;
            }
            if (TNetInput.KEY_LEFT)
            {
                _tempSteering = -_currentSteeringForce;
            }
            else if (TNetInput.KEY_RIGHT)
            {
                _tempSteering = _currentSteeringForce;
            }
            // Reverse flips steering only; forward and backward stay unchanged.
            if (GetCurrentBuffID() == BuffID.Reverse)
            {
                _tempSteering = -_tempSteering;
            }
            //执行力
            if (!Mathf.Approximately(_tempForce, 0))
            {
                // Force is added only below the current speed cap, so the Power buff's doubled cap
                // lets the car reach a higher speed.
                if (controller.myRigidbody.velocity.sqrMagnitude < _currentMaxSQRVelocity)
                {
                    controller.myRigidbody.AddRelativeForce(Vector3.forward * _tempForce);
                    syncRigidbodyFlag = true;
                }
            }
            //执行转向力矩
            if (!Mathf.Approximately(_tempSteering, 0))
            {
                // The yaw-rate cap is checked on its absolute value, so turning either way stops
                // at 3 radians per second.
                if (Mathf.Abs(controller.myRigidbody.angularVelocity.y) < MAX_STEERING_VELOCITY)
                {
                    controller.myRigidbody.AddRelativeTorque(Vector3.up * _tempSteering);
                    syncRigidbodyFlag = true;
                }
            }
        }
        private void processJoystick()
        {
            //摇杆控制
            if (TNetInput.IS_JOYSTICK_CONTROL)
            {
                Vector3 direction = TNetInput.JOYSTICK_DIRECTION;
                if (GetCurrentBuffID() == BuffID.Reverse)
                {
                    direction = -direction;
                }
                //设置旋转
                _angleDifference = (360F - controller.myRigidbody.rotation.eulerAngles.y + Quaternion.LookRotation(new Vector3(direction.x, 0, direction.y)).eulerAngles.y) % 360;
                // Folds values over 180 to the other side, so 20 stays 20 and 300 becomes 60, the
                // smaller turn angle.
                _angleThreshold = Mathf.Abs(_angleDifference > 180 ? _angleDifference - 360 : _angleDifference);
                // Torque rises with the error up to 8 degrees and is full beyond that; an error of
                // 4 degrees gives intensity 0.5.
                _angleIntensity = _angleThreshold / 8;
                _angleIntensity = _angleIntensity > 1F ? 1F : _angleIntensity;
                // Differences up to 180 turn the car toward increasing yaw with positive torque;
                // larger ones turn it the other way.
                if (_angleDifference <= 180)
                {
                    // The rate cap is checked only in the direction being turned, so torque that
                    // slows a spin the other way is always allowed.
                    if (controller.myRigidbody.angularVelocity.y < MAX_STEERING_VELOCITY)
                    {
                        controller.myRigidbody.AddRelativeTorque(Vector3.up * _currentSteeringForce * _angleIntensity);
                        syncRigidbodyFlag = true;
                    }
                }
                else
                {
                    if (controller.myRigidbody.angularVelocity.y > -MAX_STEERING_VELOCITY)
                    {
                        controller.myRigidbody.AddRelativeTorque(Vector3.up * (-_currentSteeringForce) * _angleIntensity);
                        syncRigidbodyFlag = true;
                    }
                }
            }
            // Joystick mode has forward thrust only; there is no reverse.
            if (TNetInput.KEY_UP)
            {
                if (controller.myRigidbody.velocity.sqrMagnitude < _currentMaxSQRVelocity)
                {
                    controller.myRigidbody.AddRelativeForce(Vector3.forward * _currentForwardForce);
                    syncRigidbodyFlag = true;
                }
            }
        }

        //----------------------------------------------------------------------------
        //-------------------------------State Method---------------------------------
        //----------------------------------------------------------------------------

        /// <summary>
        /// 这个时间间隔内的最新碰撞点
        /// </summary>
        private void setLastCollisionPlayer(TNetPlayer tp, float duration = 3F)
        {
            // Always restarts the timer, so a repeat hit by the same or another player extends or
            // replaces the credit.
            _lastCollisionPlayer = tp;
            _lastCollisionPlayerTimer = 0;
            _lastCollisionPlayerDuration = duration;
        }

        private void executeBuff(float deltaTime)
        {
            if (buff != null)
            {
                buff.Execute(deltaTime);
            }
        }

        //----------------------------------------------------------------------------
        //------------------------------Public Method---------------------------------
        //----------------------------------------------------------------------------
        /// <summary>
        /// 地面接触检测
        /// </summary>
        public void SetIsOnTheGround(bool state)
        {
            _isOnTheGround = state;
        }
        public bool IsMine()//是否是LocalPlayer
        {
            return tno.isMine;
        }
        public bool IsSleeping()
        {
            return controller.myRigidbody.IsSleeping();
        }
        //State
        public StateID GetCurrentStateID()
        {
            // Reports NullState only before the state machine has a current state.
            return fsmSystem.currentState != null ? fsmSystem.currentState.ID : StateID.NullState;
        }
        public void SetCurrentStateID(StateID s)
        {
            // Does nothing if there is no current state; after Awake there always is one.
            if (fsmSystem.currentState != null)
            {
                fsmSystem.ChangeCurrentState(s);
            }
        }
        public void PerformTransition(TransitionID tid)
        {
            // Forces a quick reliable sync after every transition request, whether or not the
            // current state had that transition.
            fsmSystem.PerformTransition(tid);
            nextFrameSync();//加速下一帧同步
        }
        public BuffID GetCurrentBuffID()
        {
            return buff != null ? buff.ID : BuffID.None;
        }
        public void SetCurrentBuffID(BuffID b)
        {
            // IDs with no case keep fromBuff null, so they remove the current buff like
            // BuffID.None.
            BuffBase fromBuff = null;
            //fromBuff实例化

            switch (b)
            {
                case BuffID.None:
                    fromBuff = null;
                    break;
                case BuffID.Power:
                    fromBuff = new PowerBuff(this);
                    break;
                case BuffID.Giant:
                    fromBuff = new GiantBuff(this);
                    break;
                case BuffID.Frozen:
                    fromBuff = new FrozenBuff(this);
                    break;
                case BuffID.Reverse:
                    fromBuff = new ReverseBuff(this);
                    break;
                case BuffID.Fan:
                    fromBuff = new FanBuff(this);
                    break;
            }

            //设置
            if (buff != null)
            {
                // The old buff exits before the new one enters, so Exit restores the defaults and
                // the new Enter changes them again; passing the current ID still exits and
                // rebuilds the buff.
                buff.Exit();
            }
            buff = fromBuff;

            if (buff != null)
            {
                buff.Enter();
            }

            // Remote copies apply buff changes from the network without sending a sync of their
            // own.
            if (IsMine())
            {
                nextFrameSync();//加速下一帧同步
            }
        }
        public void UpdateLastCollisionPlayer(float deltaTime)
        {
            if (_lastCollisionPlayer != null)
            {
                // The credit lasts until the timer reaches its duration; for example, with a
                // duration of 3 it clears on the first update after three seconds.
                if (_lastCollisionPlayerTimer >= _lastCollisionPlayerDuration)
                {
                    _lastCollisionPlayer = null;
                }
                else
                {
                    _lastCollisionPlayerTimer += deltaTime;
                }
            }
        }
        public void AddScoreToLastCollisionPlayer(int addition)
        {
            if (_lastCollisionPlayer != null)
            {
                // Sent only to the credited player's owner; RFC_AddScore there raises the score
                // and forces that owner's sync, which spreads the new total.
                _lastCollisionPlayer.tno.Send("RFC_AddScore", _lastCollisionPlayer.tno.owner, addition);
            }
        }
        public void ProcessPlayerInput()//输入处理
        {
            // Cleared first so only force applied on this call triggers a rigidbody sync.
            syncRigidbodyFlag = false;
            switch (TNetInput.CONTROL_MODE)
            {
                case ControlMode.Button:
                    processButton();
                    break;
                case ControlMode.Joystick:
                    processJoystick();
                    break;
            }
            //刚体数据同步
            if (syncRigidbodyFlag)
            {
                // Syncs the rigidbody only on steps with input, not every physics step.
                syncRigidbody.Sync();
            }
        }

        public void SyncScream(int index, float pitch, float volume)
        {
            // Plays locally, then on every other client.
            RFC_Scream(index, pitch, volume);
            tno.Send("RFC_Scream", Target.Others, index, pitch, volume);
        }

        public void AddExternalForce(TNetPlayer tp, Vector3 force, float duration = 3F)
        {
            if (tp != null)
            {
                // Crediting is optional: a null player still receives the force.
                setLastCollisionPlayer(tp, duration);
            }
            controller.myRigidbody.AddForce(force);
        }
        public void ResetTNetPlayer()//重置TNetPlayer
        {
            isFrozen = false;
            isOutTheBoundary = false;
            _isOnTheGround = false;
            _lastCollisionPlayer = null;
            // Goes through SetCurrentStateID, which ignores the transition tables, so this also
            // leaves the death and frozen states.
            SetCurrentStateID(StateID.Air);
            nextFrameSync();
        }
        public void ResetTNetPlayer(Vector3 position, Quaternion rotation)
        {
            ResetTNetPlayer();
            // Sets position and rotation directly on the rigidbody and zeroes both velocities, so
            // no motion carries over from before the reset.
            controller.myRigidbody.position = position;
            controller.myRigidbody.rotation = rotation;
            controller.myRigidbody.velocity = Vector3.zero;
            controller.myRigidbody.angularVelocity = Vector3.zero;
            
            RFC_EffectBrush(position);
            // The respawn effect plays locally and is then sent to the other clients.
            tno.Send("RFC_EffectBrush", Target.Others, position);

        }
        public void ResetTNetPlayerToRandomPosition()
        {
            PositionPoint pp = TNetGameManager.GetInstance().mapManager.RandomGetPlayerBuildPointByWeight();//按权重随机返回玩家地图上的一个buildpoint
            Vector3 position = pp.position;
            // Scatters the spawn inside the point's radius on the horizontal plane and drops the
            // car from 6 units above it.
            Vector2 deviate = UnityEngine.Random.insideUnitCircle * pp.radius;
            position.x += deviate.x;
            position.y += 6;
            position.z += deviate.y;
            // Random yaw in [0, 360) with no pitch or roll, so the car lands upright.
            Quaternion rotation = Quaternion.Euler(Vector3.up * UnityEngine.Random.value * 360F);
            ResetTNetPlayer(position, rotation);
        }
        //Buff设置	
        public void PowerEnter()
        {
            // Doubling the square cap raises top speed only by the square root of 2, from 10 to
            // about 14.1; reverse force is unchanged.
            _currentMaxSQRVelocity = MAX_SQR_VELOCITY * 2;
            _currentForwardForce = FORWARD_FORCE * 2;
        }
        public void PowerExit()
        {
            _currentMaxSQRVelocity = MAX_SQR_VELOCITY;
            _currentForwardForce = FORWARD_FORCE;
        }
        public void GiantEnter()
        {
            // Giant doubles size, mass, forward force and reverse force and quadruples steering,
            // but keeps the speed cap.
            controller.myTransform.localScale = new Vector3(2, 2, 2);
            controller.myRigidbody.mass = 2F;
            _currentForwardForce = FORWARD_FORCE * 2;
            _currentBackwardForce = BACKWARD_FORCE * 2;
            _currentSteeringForce = STEERING_FORCE * 4;
        }
        public void GiantExit()
        {
            controller.myTransform.localScale = Vector3.one;
            // Exit methods restore the constants, not saved values; this works because only one
            // buff is held at a time.
            controller.myRigidbody.mass = NORMAL_MASS;
            _currentForwardForce = FORWARD_FORCE;
            _currentBackwardForce = BACKWARD_FORCE;
            _currentSteeringForce = STEERING_FORCE;
        }

        public void FrozenEnter()
        {
            // Only the owner zeroes the velocities and sets the flag, because isKinematic is not
            // synced over the network.
            if (IsMine())//这个似乎必须的，因为现在并不同步isKinematic的参数
            {
                controller.myRigidbody.velocity = Vector3.zero;
                controller.myRigidbody.angularVelocity = Vector3.zero;
                isFrozen = true;//对于rigidbody进行冻结
            }
        }

        public void FrozenExit()
        {
            if (IsMine())
            {
                // Only the owner clears the flag, which mirrors FrozenEnter.
                isFrozen = false;//对于rigidbody进行解冻

            }
        }
        //----------------------------------------------------------------------------
        //------------------------------Static Method---------------------------------
        //----------------------------------------------------------------------------

        //从碰撞体获取TNetPlayer组件
        public static TNetPlayer GetTNetPlayerFromCollider(Collider col)
        {
            // A collider counts as a player only if it is tagged Player and has an attached
            // rigidbody; the TNetPlayer is looked up on that rigidbody, so child colliders resolve
            // to their car.
            if (!col.CompareTag("Player") || col.attachedRigidbody == null)
            {
                return null;
            }
            return col.attachedRigidbody.GetComponent<TNetPlayer>();
        }

        public static TNetPlayer GetTNetPlayerFromCollision(Collision col)
        {
            return GetTNetPlayerFromCollider(col.collider);
        }

        public static bool IsTheGroundBelow(Vector3 position)
        {
            // Casts 100 units straight down and returns true if any hit is tagged Ground, even if
            // other colliders lie above it.
            RaycastHit[] collidersHit = Physics.RaycastAll(position, Vector3.down, MAX_SQR_VELOCITY);
            for (int i = 0; i < collidersHit.Length; i++)
            {
                if (collidersHit[i].collider.CompareTag("Ground"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
