/*
 * Lazily created singleton for the anger mechanic. Anger rises by random steps toward 100.
 * OpenAngryOperation pauses the game for a clicking phase, and Tick, which must be called
 * repeatedly, counts six unscaled seconds, then resumes play and schedules a physics blast. Sixty
 * or more clicks blast the other players near the person; fewer blast the person from a random
 * nearby point. Three Action fields let the UI follow anger, clicks and elapsed time, and
 * ClearHandler drops them.
 */
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Map;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.Player.Npc;
using Assets.Game.Scripts.Player.Person;
using Assets.Game.Scripts.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ELROREL.Core.gbb;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.GameLogicSystem
{
    public class AngrySystem
    {
        static AngrySystem _Instance;

        public const int MAX_ANGRY_VALUE = 100;//最大生气值
        public const float ANGRY_OPERATION_DURATION = 6f;//生气操作时间
        public const int NEED_CLICK_NUMBER = 60;//需求点击次数
        public const float EXPLOSION_FORCE = 1800f;
        public const float EXPLOSION_RADIUS = 10f;

        private int _currentAngryValue;//当前生气值
        private bool _isAngryOperation;//生气操作中
        private int _clickNumber;//点击次数
        private float _clickTimer;//点击计时器
        //生气值变化
        public Action<int/*current value*/,int/*max value*/> onAngryValueChange;
        //记录点击次数变化
        public Action<int/*clickNumber*/> onClickNumberChange;
        //记录点击时间变化
        public Action<float> onClickTimerUpdate;

        private AngrySystem( )
        {
        }

        public static AngrySystem Instance
        {
            get
            {
                if( _Instance == null )
                {
                    _Instance = new AngrySystem( );
                }
                return _Instance;
            }
        }

        public int currentAngryValue
        {
            get { return _currentAngryValue; }
            set
            {
                // The begin sound plays only when the value crosses up to the maximum, and then
                // the value is clamped to 0-100. For example, 95 plus 8 plays the sound and stores
                // 100; adding 5 at 100 plays nothing.
                if( value >= MAX_ANGRY_VALUE && _currentAngryValue < MAX_ANGRY_VALUE )//即将满足生气触发条件，播放音效
                    GetSoundManager.PlayEF( GlobalRes.Instance.Sound_Angry_Begin , 1 , 1 );
                _currentAngryValue = value;
                if( _currentAngryValue < 0 )
                    _currentAngryValue = 0;
                else if( _currentAngryValue > MAX_ANGRY_VALUE )
                    _currentAngryValue = MAX_ANGRY_VALUE;
            }
        }

        public void Init( )
        {
            _currentAngryValue = 0;
            _isAngryOperation = false;
            _clickNumber = 0;
            _clickTimer = 0f;
        }

        public void Tick( )
        {
            if( _isAngryOperation )
            {
                if( _clickTimer >= ANGRY_OPERATION_DURATION )
                {
                    // The phase is over. The flag is cleared first so later Ticks skip this
                    // branch, anger returns to 0, and play, camera follow and looping audio
                    // resume.
                    _isAngryOperation = false;
                    ResetAngryValue( );
                    //恢复设置
                    BaseGameMode.Instance.Play( );
                    BaseGameMode.Instance.mapManager.cameraManager.SetCameraActiveMode( CameraActiveMode.FollowPlayer );
                    LoopAudioManager.Play( );
                    //开启物理更新范围检测爆炸
                    Vector3 explosionPosition= BaseGameMode.Instance.person.controller.myRigidbody.position;
                    BaseGameMode.Instance.RegistPhysicsAction( ()=>
                    {
                        // Sixty clicks in the six-second phase means ten per second on average.
                        if( _clickNumber >= NEED_CLICK_NUMBER )//点击视为点中,所有击飞(只会检测杀死的人)
                        {
                            List<PlayerObject> list_indangerPalyer = BaseGameMode.Instance.GetPlayersInTheRange( explosionPosition , EXPLOSION_RADIUS );
                            // The person is taken out so its own blast does not throw it.
                            if( list_indangerPalyer.Contains( BaseGameMode.Instance.person ) )
                            {
                                list_indangerPalyer.Remove( BaseGameMode.Instance.person );
                            }
                            for( int i = list_indangerPalyer.Count - 1; i >= 0; i-- )
                            {
                                // Only players whose GameObject is active get
                                // SetLastCollisionPlayer with the person and 3f, and are pushed.
                                if( list_indangerPalyer[i].controller.myGameObject.activeSelf )
                                {
                                    list_indangerPalyer[i].SetLastCollisionPlayer( BaseGameMode.Instance.person , 3f );
                                    addAngryExplosionForce(list_indangerPalyer[i] , explosionPosition );
                                }
                            }
                        }
                        else//未点中，那么自己被炸飞
                        {
                            // Each axis moves 1 to 2 units in a random direction, so the push on
                            // the person is off-center. For example, value 0.3 gives -1 and Range
                            // 1.6 gives x minus 1.6.
                            explosionPosition.x += ( UnityEngine.Random.value < 0.5f ? -1 : 1 ) * UnityEngine.Random.Range( 1f , 2f );
                            explosionPosition.z += ( UnityEngine.Random.value < 0.5f ? -1 : 1 ) * UnityEngine.Random.Range( 1f , 2f );
                            addAngryExplosionForce( BaseGameMode.Instance.person , explosionPosition );
                        }
                        //特效
                        UnityEngine.Object.Instantiate( GlobalRes.Instance.Effect_AngryExplosion , explosionPosition , Quaternion.identity );
                        GetSoundManager.PlayEF( GlobalRes.Instance.Sound_Angry_Explosion , 1 , 1 );
                        BaseGameMode.Instance.mapManager.cameraManager.Shake( 2f );
                    } );
                    //直接开启游戏定时器，取消游戏暂停
                    BaseGameMode.Instance.gameTimerManager.Regist( ( Timer t ) =>
                     {
                         UIGame.ShowUIGame( );
                     } , 1f );
                    // The angry UI hides at once, while the game UI returns one second later
                    // through the game timer.
                    UIAngrySystem.HideAngryOperation( );
                }
                else
                {
                    // Unscaled time keeps the countdown independent of Time.timeScale while the
                    // game is paused.
                    _clickTimer += Time.unscaledDeltaTime;
                    // Reports progress as a fraction: after 3 of 6 seconds it sends 0.5.
                    onClickTimerUpdate?.Invoke( _clickTimer/ ANGRY_OPERATION_DURATION );
                }
            }
        }

        public void AngryValueUp( )
        {
            // Int Random.Range excludes 11, so each call adds 1 to 10, and reaching 100 takes at
            // least 10 calls.
            currentAngryValue += UnityEngine.Random.Range( 1 , 11 );
            onAngryValueChange?.Invoke( currentAngryValue , MAX_ANGRY_VALUE );
        }

        public void ResetAngryValue( )
        {
            currentAngryValue = 0;
            UIAngrySystem.ResetAngryValue( );
        }

        public void PlusClickNumber( )
        {
            _clickNumber++;
            onClickNumberChange?.Invoke( _clickNumber );
        }

        public void OpenAngryOperation( )
        {
            // Ignored while a phase runs, so repeat calls cannot reset the click count or timer
            // mid-phase.
            if( _isAngryOperation != true )
            {
                _isAngryOperation = true;
                _clickNumber = 0;
                _clickTimer = 0f;
                BaseGameMode.Instance.Pause( );
                BaseGameMode.Instance.mapManager.cameraManager.SetCameraActiveMode( CameraActiveMode.CloseObservation );
                LoopAudioManager.Stop( );

                // Walks backwards so RemoveAt does not skip entries; every pending collision
                // involving a Person is dropped.
                for( int i = BaseGameMode.Instance.collisionInfos.Count - 1; i >= 0; i-- )
                {
                    var info = BaseGameMode.Instance.collisionInfos[i];
                    if( info.playerA is Person || info.playerB is Person )
                        BaseGameMode.Instance.collisionInfos.RemoveAt( i );
                }

                UIGame.HideUIGame( );
                UIAngrySystem.ShowAngryOperation( );
            }
        }

        /// <summary>
        /// 生气规则：
        /// 给予玩家一个爆炸力
        /// </summary>
        /// <param name="playerObject"></param>
        /// <param name="explosionPosition"></param>
        private void addAngryExplosionForce( PlayerObject playerObject , Vector3  explosionPosition )
        {
            // The upward modifier of 2 lifts the push, and the force weakens with distance from
            // the point within the 10-unit radius.
            playerObject.controller.myRigidbody.AddExplosionForce( EXPLOSION_FORCE , explosionPosition , EXPLOSION_RADIUS , 2f );
        }

        public void ClearHandler( )
        {
            // The singleton outlives its users, so handlers stay attached until they are cleared
            // here.
            onAngryValueChange = null;
            onClickNumberChange = null;
            onClickTimerUpdate = null;
        }

        public void Dispose( )
        {
            ClearHandler( );
        }
    }
}
