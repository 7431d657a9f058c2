/*
 * Base behaviour shared by human and computer players. It owns the rigidbody tuning, the active
 * buff, ground and flip tracking, the idle animation, the exhausts and the fall scream. Awake
 * caches the Controller and calls Init. Reset must run before driving, because it copies the tuned
 * forces and speed cap into the current values that subclasses read. Update runs the visuals every
 * frame and runs the timers and buff only when the game is not paused. FixedUpdate passes the
 * physics step to FixedTick unless the game or this player is paused. TriggerPoint sets
 * isOnTheGround, and the buff Enter/Exit pairs change the current values.
 */
using System;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Map;
using Assets.Game.Scripts.UI;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace Assets.Game.Scripts.Player {
    public abstract class PlayerObject : MonoBehaviour {
        private Controller _controller;

        public bool isPause;
        /// <summary>
        /// These are the tuned base values. Reset copies them into the current fields, and buff
        /// Exit methods restore them. maxSQRVelocity is a squared speed, so 100 caps speed at 10
        /// units per second.
        /// </summary>
        public float normalMass = 1f, maxSQRVelocity = 100f, maxSteeringVelocity = 3f;
        public float forwardForce = 60f, backwardForce = -30f, steeringForce = 80f;
        /// <summary>
        /// At most one buff is active, because ConstructBuff exits the previous one first.
        /// </summary>
        public BuffBase buff;

        private float _currentForwardForce;
        private float _currentBackwardForce;
        private float _currentSteeringForce;
        private float _currentMaxSQRVelocity;
        private bool _isOnTheGround;

        /// <summary>
        /// Records who last hit this player. It is cleared after more than
        /// _lastCollisionPlayerDuration seconds spent on the ground.
        /// </summary>
        private PlayerObject _lastCollisionPlayer;
        private float _lastCollisionPlayerTimer;
        private float _lastCollisionPlayerDuration;

        /// <summary>
        /// While flipped, the car blinks between its shader and a highlight shader, and it is
        /// resurrected after 3 s unless it recovers first.
        /// </summary>
        private bool _isFlip;
        private float _checkFlipTimer;
        private float _flipTimer;
        private float _highLightTimer;

        /// <summary>
        /// Lets the scream play once per fall. It is cleared when the scream plays and set again
        /// whenever isOnTheGround becomes true.
        /// </summary>
        private bool _isCanScream;

        private float _expressionTime;

        public Controller controller {
            get {
                return _controller;
            }
        }
        public float currentForwardForce {
            get {
                return _currentForwardForce;
            }
        }
        public float currentBackwardForce {
            get {
                return _currentBackwardForce;
            }
        }
        public float currentSteeringForce {
            get {
                return _currentSteeringForce;
            }
        }
        public float currentMaxSQRVelocity {
            get {
                return _currentMaxSQRVelocity;
            }
        }
        public bool isOnTheGround {
            get {
                return _isOnTheGround;
            }
            // Setting false leaves _isCanScream alone, so only landing re-arms the scream.
            set {
                _isOnTheGround = value;
                if (_isOnTheGround) {
                    _isCanScream = true;
                }
            }
        }
        public PlayerObject lastCollisionPlayer {
            get {
                return _lastCollisionPlayer;
            }
        }
        public bool isFlip {
            get {
                return _isFlip;
            }
        }

        protected PlayerObject() {
        }

        /// <summary>
        /// Init runs after the controller is cached, so subclasses can use controller inside Init.
        /// </summary>
        private void Awake() {
            _controller = GetComponent<Controller>();
            _expressionTime = 0f;
            Init();
        }

        /// <summary>
        /// Shows the car and restores the base mass, scale, forces and speed cap, then clears the
        /// flip state and shader.
        /// </summary>
        public virtual void Reset() {
            controller.myGameObject.SetActive(true);
            _lastCollisionPlayer = null;
            controller.myRigidbody.mass = normalMass;
            controller.myRigidbody.transform.localScale = Vector3.one;
            _currentForwardForce = forwardForce;
            _currentBackwardForce = backwardForce;
            _currentSteeringForce = steeringForce;
            _currentMaxSQRVelocity = maxSQRVelocity;
            _isCanScream = true;
            resetFlip();
        }

        public virtual void Release() {
            controller.myGameObject.SetActive(false);
            ReleaseBuff();
        }

        /// <summary>
        /// Animation and exhausts keep updating during a pause, while the game-logic timers and the
        /// buff freeze.
        /// </summary>
        private void Update() {
            runAnimation();
            runExhausts();
            if (BaseGameMode.Instance.isPause) {
                return;
            }
            runLastCollisionPlayerTimer();
            runBuff();
            runFlip();
            runScream();
        }

        private void FixedUpdate() {
            if (BaseGameMode.Instance.isPause || isPause) {
                return;
            }
            // Time.deltaTime read inside FixedUpdate returns the fixed timestep, so FixedTick
            // receives the physics interval.
            FixedTick(Time.deltaTime);
        }

        /// <summary>
        /// The game mode sees each collision first, with the other player or null when the collider
        /// is not a player. The subclass reacts afterwards.
        /// </summary>
        private void OnCollisionEnter(Collision col) {
            BaseGameMode.Instance.PlayerCollision(this, GetPlayerObjectFromCollision(col), col);
            SetCollisionEnter(col);
        }

        private void OnCollisionExit(Collision col) {
        }

        public virtual void OnScream() {
        }

        public virtual void OnDeath() {
        }

        public void Play() {
            isPause = false;
        }

        public void Pause() {
            isPause = true;
        }

        public BuffType GetBuffType() {
            return buff == null ? BuffType.None : buff.ID;
        }

        /// <summary>
        /// The old buff's Exit runs before the new buff is stored and entered, so the stat changes
        /// of two buffs never overlap.
        /// </summary>
        public void ConstructBuff(BuffBase buff) {
            ReleaseBuff();
            this.buff = buff;
            this.buff.Enter();
        }

        public void ReleaseBuff() {
            if (buff != null) {
                buff.Exit();
                buff = null;
            }
        }

        /// <summary>
        /// Each call restarts the timer, so a repeated hit extends the window. The default window
        /// is 3 s.
        /// </summary>
        public void SetLastCollisionPlayer(PlayerObject player, float duration = 3f) {
            _lastCollisionPlayer = player;
            _lastCollisionPlayerTimer = 0f;
            _lastCollisionPlayerDuration = duration;
        }

        /// <summary>
        /// Requires the car to be active and a path from its position to itself to come back
        /// complete on the navigation mesh.
        /// </summary>
        public bool IsCanCollision() {
            return controller.myGameObject.activeSelf && GetNavMeshPath(controller.myRigidbody.position, controller.myRigidbody.position).status == NavMeshPathStatus.PathComplete;
        }

        /// <summary>
        /// The main area is whatever part of the navigation mesh connects to the map center. Any
        /// position with a complete path to the center counts.
        /// </summary>
        public bool IsInTheMainArea() {
            return GetNavMeshPath(controller.myRigidbody.position, BaseGameMode.Instance.mapManager.centerPosition).status == NavMeshPathStatus.PathComplete;
        }

        /// <summary>
        /// The ray starts 1 unit above the body and runs 100 units down, so Ground-tagged colliders
        /// down to 99 units below are found. Every hit is scanned, so other colliders in between do
        /// not hide the ground.
        /// </summary>
        public bool IsTheGroundBelow() {
            var rayCastHits = Physics.RaycastAll(controller.myRigidbody.position + Vector3.up, Vector3.down, 100f);
            for (int i = 0; i < rayCastHits.Length; i++) {
                if (rayCastHits[i].collider.CompareTag("Ground")) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Expressions are rate-limited: after one is shown, further requests are ignored for a
        /// random 10 to 30 s.
        /// </summary>
        public void PlayExpression(ExpressionType type) {
            if (_expressionTime < Time.time) {
                _expressionTime = Time.time + Random.Range(10f, 30f);
                UIGame.CreateUIBubble(this, type);
            }
        }

        /// <summary>
        /// The shader is written only when it differs from the stored original.
        /// </summary>
        private void resetFlip() {
            _isFlip = false;
            _checkFlipTimer = 0f;
            _flipTimer = 0f;
            _highLightTimer = 0f;
            if (controller.carRenderer.material.shader != controller.carShader) {
                controller.carRenderer.material.shader = controller.carShader;
            }
        }

        #region update 0
        /// <summary>
        /// The timer advances only on the ground. With the default 3 s, the last attacker is
        /// forgotten after just over 3 s of grounded time, whatever time was spent in the air.
        /// </summary>
        private void runLastCollisionPlayerTimer() {
            if (_lastCollisionPlayer != null && isOnTheGround) {
                if (_lastCollisionPlayerTimer > _lastCollisionPlayerDuration) {
                    _lastCollisionPlayer = null;
                } else {
                    _lastCollisionPlayerTimer += Time.deltaTime;
                }
            }
        }

        private void runBuff() {
            if (buff != null) {
                buff.Execute(Time.deltaTime);
            }
        }

        /// <summary>
        /// Exhausts emit only while the car is grounded and its rigidbody is awake. The setter is
        /// called only when the state changes.
        /// </summary>
        private void runExhausts() {
            if (isOnTheGround && !controller.myRigidbody.IsSleeping()) {
                if (!controller.isExhaustsEmit) {
                    controller.isExhaustsEmit = true;
                }
            } else if (controller.isExhaustsEmit) {
                controller.isExhaustsEmit = false;
            }
        }

        /// <summary>
        /// When not flipped, a check runs every second: a sleeping rigidbody that is off the ground
        /// or outside the main area marks the car flipped. When flipped, a check runs every 0.1 s:
        /// the car recovers if it moves again or is grounded in the main area. Otherwise it blinks
        /// every 0.2 s and is resurrected once 3 s of flip time has built up.
        /// </summary>
        private void runFlip() {
            if (_isFlip) {
                if (_checkFlipTimer >= 0.1f) {
                    _checkFlipTimer = 0f;
                    if (!controller.myRigidbody.IsSleeping() || (isOnTheGround && IsInTheMainArea())) {
                        resetFlip();
                        return;
                    }
                } else {
                    _checkFlipTimer += Time.deltaTime;
                }

                if (_flipTimer >= 3f) {
                    BaseGameMode.Instance.ResurrectionPlayer(this);
                } else {
                    _flipTimer += Time.deltaTime;

                    if (_highLightTimer >= 0.2f) {
                        _highLightTimer = 0f;
                        // Switches between the original shader and the highlight shader to make
                        // the car blink.
                        controller.carRenderer.material.shader = (controller.carRenderer.material.shader == controller.carShader)
                                                                ? GlobalRes.Instance.Shader_HighLight
                                                                : controller.carShader;
                    } else {
                        _highLightTimer += Time.deltaTime;
                    }
                }
            } else {
                if (_checkFlipTimer >= 1f) {
                    _checkFlipTimer = 0f;
                    if (!isOnTheGround || !IsInTheMainArea()) {
                        if (controller.myRigidbody.IsSleeping()) {
                            _isFlip = true;
                        }
                    }
                } else {
                    _checkFlipTimer += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// The idle wait clip plays only when the car is grounded and at rest; any motion or time
        /// in the air stops it.
        /// </summary>
        private void runAnimation() {
            if (isOnTheGround && controller.myRigidbody.IsSleeping()) {
                if (!controller.carAnimation.isPlaying) {
                    controller.carAnimation.CrossFade("wait");
                }
            } else {
                if (controller.carAnimation.isPlaying) {
                    controller.carAnimation.Stop();
                }
            }
        }

        /// <summary>
        /// A scream needs the car to fall faster than 2 units per second with no Ground-tagged
        /// collider below, so drops onto lower ground stay silent. Custom microphone recordings
        /// replace the built-in screams when enabled and non-empty. Pitch is random and volume is
        /// 0.6 to 1, and the integer Range excludes its upper bound, so the index falls inside the
        /// array.
        /// </summary>
        private void runScream() {
            if (_isCanScream && !isOnTheGround) {
                if (controller.myRigidbody.velocity.y < -2f) {
                    if (IsTheGroundBelow()) {
                        return;
                    }
                    _isCanScream = false;
                    OnScream();
                    // 音效
                    if (MicrophoneHelper.Instance.enableCustomRecords && !MicrophoneHelper.Instance.RecordsIsNullOrEmpty()) {
                        ELROREL.Core.gbb.GetSoundManager.PlayEF(MicrophoneHelper.Instance.records[Random.Range(0, MicrophoneHelper.Instance.records.Length)], ELROREL.Core.gbb.GetRandomPitch(), Random.Range(0.6f, 1f));
                    } else {
                        ELROREL.Core.gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Screams[Random.Range(0, GlobalRes.Instance.Sound_Screams.Length)], ELROREL.Core.gbb.GetRandomPitch(), Random.Range(0.6f, 1f));
                    }
                }
            }
        }
        #endregion

        #region static 0
        public static PlayerObject GetPlayerObjectFromCollision(Collision col) {
            return GetPlayerObjectFromCollider(col.collider);
        }

        /// <summary>
        /// Only colliders tagged Player with an attached rigidbody map to a player. The
        /// PlayerObject is looked up on the rigidbody, so child colliders resolve to their car.
        /// </summary>
        public static PlayerObject GetPlayerObjectFromCollider(Collider col) {
            if (!col.CompareTag("Player") || col.attachedRigidbody == null) {
                return null;
            }
            return col.attachedRigidbody.GetComponent<PlayerObject>();
        }

        /// <summary>
        /// The bool returned by CalculatePath is discarded, so callers judge the result by
        /// path.status, mostly against PathComplete.
        /// </summary>
        public static NavMeshPath GetNavMeshPath(Vector3 sourcePosition, Vector3 targetPosition) {
            NavMeshPath path = new NavMeshPath();
            NavMesh.CalculatePath(sourcePosition, targetPosition, NavMesh.AllAreas, path);
            return path;
        }
        #endregion

        #region virtual 0
        public abstract void Init();

        public abstract void FixedTick(float deltaTime);

        public abstract void SetCollisionEnter(Collision col);

        #region buff 0
        /// <summary>
        /// Stops all motion and pauses FixedTick, which removes player control until ExitFrozenBuff
        /// resumes it.
        /// </summary>
        public virtual void EnterFrozenBuff() {
            controller.myRigidbody.velocity = Vector3.zero;
            controller.myRigidbody.angularVelocity = Vector3.zero;
            Pause();
        }

        public virtual void ExitFrozenBuff() {
            Play();
        }

        /// <summary>
        /// Scale, mass and drive forces are doubled but steering is quadrupled. The speed cap is
        /// unchanged.
        /// </summary>
        public virtual void EnterGiantBuff() {
            controller.myRigidbody.transform.localScale = new Vector3(2f, 2f, 2f);
            controller.myRigidbody.mass = normalMass * 2f;
            _currentForwardForce = forwardForce * 2f;
            _currentBackwardForce = backwardForce * 2f;
            _currentSteeringForce = steeringForce * 4f;
        }

        /// <summary>
        /// Restores the base values directly instead of dividing out the multipliers.
        /// </summary>
        public virtual void ExitGiantBuff() {
            controller.myRigidbody.transform.localScale = Vector3.one;
            controller.myRigidbody.mass = normalMass;
            _currentForwardForce = forwardForce;
            _currentBackwardForce = backwardForce;
            _currentSteeringForce = steeringForce;
        }

        /// <summary>
        /// Doubling the squared cap raises top speed by a factor of about 1.41, from 10 to about
        /// 14.1 with the defaults.
        /// </summary>
        public virtual void EnterPowerBuff() {
            _currentForwardForce = forwardForce * 2f;
            _currentMaxSQRVelocity = maxSQRVelocity * 2f;
        }

        public virtual void ExitPowerBuff() {
            _currentForwardForce = forwardForce;
            _currentMaxSQRVelocity = maxSQRVelocity;
        }

        /// <summary>
        /// Reverse changes no stats; Person and the Insanity state read GetBuffType instead.
        /// </summary>
        public virtual void EnterReverseBuff() {
        }

        public virtual void ExitReverseBuff() {
        }

        public virtual void EnterFanBuff() {
        }

        public virtual void ExitFanBuff() {
        }
        #endregion
        #endregion
    }
}
