/*
 * Runs repeating or counted callbacks on unscaled frame time. TimeManager is a lazily created
 * singleton component added to gbb.ManagerObject, and each frame it feeds the time to one
 * TimerManager. TimerManager walks its Timer list from last to first and calls Tick on each. It
 * removes every timer whose Tick returns Stop. A Timer counts elapsed time, fires its callback
 * once per interval and counts down `times`, where a negative value means unlimited. Pausing the
 * manager freezes every timer at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ELROREL.Core.Manager
{
    /// <summary>
    /// 计时器管理器
    /// </summary>
    public class TimeManager : MonoBehaviour
    {
        public TimerManager timerManager;                       // 计时器管理器

        private static TimeManager _instance;

        /// <summary>
        /// 实例
        /// </summary>
        public static TimeManager Instance
        {
            // Every access goes through Regist, so callers never need to register the component
            // themselves.
            get { Regist(); return _instance; }
        }

        /// <summary>
        /// 注册
        /// </summary>
        public static void Regist()
        {
            if (_instance == null)
                _instance = gbb.ManagerObject.AddComponent<TimeManager>();
        }

        void Awake()
        {
            this.timerManager = new TimerManager();
        }

        void Update()
        {
            // Unscaled time keeps timers running when Time.timeScale is 0 or slowed down.
            timerManager.Update(Time.unscaledDeltaTime);
        }

        void OnDestroy()
        {
            // Clearing the static reference lets the next Instance access add a fresh component
            // rather than return a destroyed one.
            _instance = null;
            timerManager.RemoveAll();
        }
    }

    /// <summary>
    /// 计时器
    /// </summary>
    public class Timer
    {
        public TimerStateType state;                            // 计时器状态
        public int times;                                       // 计时次数,小于0则无限次数
        public float interval;                                  // 间隔
        public Action<Timer> callback;                          // 回调

        /// <summary>
        /// Time accumulated since the last firing; only grows while state is Normal and times is
        /// not 0.
        /// </summary>
        private float _timer;                                   // 计时器

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="interval"></param>
        /// <param name="times"></param>
        /// <param name="state"></param>
        public Timer(Action<Timer> callback, float interval, int times, TimerStateType state = TimerStateType.Normal)
        {
            this.callback = callback;                           // 回调
            this.interval = interval;                           // 间隔时间
            this.times = times;                                 // 需要执行次数
            this.state = state;                                 // 状态
            this._timer = 0;                                    // 初始默认为0
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="deltaTime"></param>
        public TimerStateType Tick(float deltaTime)
        {
            /// 只针对准备没执行的计时器状态
            if (state == TimerStateType.Normal)
            {
                // A count of 0 means finished: the timer does not fire again and reports Stop on
                // this tick.
                if (times != 0)                                 // 不等于0的时候
                {
                    _timer += deltaTime;                        // 增加时间
                    if (_timer >= interval)                     // 如果时间大于等于间隔
                    {
                        // Resets to 0 rather than subtracting interval, so overshoot is dropped:
                        // with interval 1 and a 1.5 s frame, the next firing still needs a full
                        // second.
                        _timer = 0;                             // 清空时间
                        if (times > 0)
                        {
                            // Example: times 2 fires and becomes 1, fires and becomes 0, then the
                            // next Tick returns Stop; so Regist(callback, interval) fires once and
                            // is removed one frame later.
                            times--;                            // 小于0标识无限次
                        }
                        if (callback != null)
                        {
                            // The callback sees the already decremented count, so on the last
                            // firing timer.times reads 0.
                            callback(this);                     // 回调执行
                        }
                    }
                }
                else
                {
                    state = TimerStateType.Stop;                // 停止
                }
            }
            // States other than Normal are returned unchanged; only Stop makes the manager remove
            // the timer, so any other state leaves it registered but idle.
            return state;
        }
    }

    /// <summary>
    /// 计时管理器
    /// </summary>
    public class TimerManager
    {
        private bool _isPause;                                  // 暂定状态
        private List<Timer> _timers;                            // 计时器集合
        public TimerManager()
        {
            this._isPause = false;
            this._timers = new List<Timer>();
        }

        /// <summary>
        /// 计时器数量
        /// </summary>
        public int count
        {
            get { return _timers.Count; }
        }
        /// <summary>
        /// 注册
        /// </summary>
        public Timer Regist(Timer timer)
        {
            // No duplicate check: adding the same Timer twice makes it tick twice per frame.
            _timers.Add(timer);
            return timer;
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="callback">回调</param>
        /// <param name="interval">间隔时间</param>
        /// <param name="times">执行次数</param>
        /// <param name="state">计时器状态</param>
        /// <returns>计时器</returns>
        public Timer Regist(Action<Timer> callback, float interval, int times, TimerStateType state = TimerStateType.Normal)
        {
            Timer timer = new Timer(callback, interval, times, state);
            _timers.Add(timer);
            return timer;
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        public Timer Regist(Action<Timer> callback, float interval)
        {
            // One-shot timer with times 1 and state Normal.
            return this.Regist(callback, interval, 1);
        }

        /// <summary>
        /// 注销指定实例
        /// </summary>
        /// <param name="timer"></param>
        public void Remove(Timer timer)
        {
            // Removes only the first occurrence if the same timer was added more than once.
            if (_timers.Contains(timer))
                _timers.Remove(timer);
        }

        /// <summary>
        /// 注销指定回调计时器
        /// </summary>
        /// <param name="callback"></param>
        public void Remove(Action<Timer> callback)
        {
            // Iterates backwards so that removing an entry does not shift the entries still to be
            // visited.
            for (int i = _timers.Count - 1; i > -1; i--)
            {
                // Delegate equality compares target and method, so pass the same method that was
                // registered; a separately written lambda does not match.
                if (_timers[i].callback == callback)
                {
                    _timers.Remove(_timers[i]);
                }
            }
        }

        /// <summary>
        /// 注销全部
        /// </summary>
        public void RemoveAll()
        {
            _timers.Clear();
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Play()
        {
            _isPause = false;
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            _isPause = true;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="deltaTime"></param>
        public void Update(float deltaTime)
        {
            // While paused, no time is added, so timers resume exactly where they stopped.
            if (_isPause) return;

            // Backwards iteration allows removal during the loop; timers a callback registers are
            // appended past the current index and first tick next frame.
            for (int i = _timers.Count - 1; i > -1; i--)
            {
                /// 注销已完结的计时器
                if (_timers[i].Tick(deltaTime) == TimerStateType.Stop)
                {
                    // A timer is dropped in the same Update in which its Tick first returns Stop.
                    _timers.Remove(_timers[i]);
                    continue;
                }
            }
        }

    }
}
