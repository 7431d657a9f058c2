/*
 * Shows a revive prompt with a three-step countdown. Reset(success, fail) plays the intro tween
 * and builds a Timer. The timer is registered with the time manager only when that tween finishes,
 * so the countdown starts after the intro. Each tick lowers the count, and reaching zero stops the
 * timer and reports failure. Pressing confirm stops the timer and reports success. Both outcomes
 * close the UI first and then call the stored callback.
 */
using System;

using ELROREL.Core;
using ELROREL.Core.Manager;

using Assets.Game.Scripts.Data;

namespace Assets.Game.Scripts.UI
{
    [UnityEngine.AddComponentMenu("Game/UI/UIGoldResurrection")]
    public class UIGoldResurrection : UIBase
    {
        /// <summary>
        /// 动画组件。
        /// </summary>
        public UIPlayTween twe_main;
        /// <summary>
        /// 提示文本（金币 GOLD RESURRECT）。
        /// </summary>
        public UILabel lab_Tips;
        /// <summary>
        /// 倒计时（0-9）文本。
        /// </summary>
        public UILabel lab_Countdown;
        /// <summary>
        /// 复活按钮。
        /// </summary>
        public UnityEngine.GameObject but_Confirm;

        /// <summary>
        /// 成功回调。
        /// </summary>
        public System.Action successCallback;
        /// <summary>
        /// 失败回调。
        /// </summary>
        public System.Action failCallback;

        /// <summary>
        /// 计数器。
        /// </summary>
        private int _count;
        /// <summary>
        /// 定时器。
        /// </summary>
        private Timer _timer;

        public override void Init()
        {
            twe_main.resetOnPlay = true;
            twe_main.onFinished.Add(new EventDelegate(onUIPlayTweenFinishedHandler));

            UIEventListener.Get(but_Confirm).onPress += onConfirmButtonPressHandler;
        }


        public override void Reset()
        {
            // The amount in the tip is the fixed number 100 joined to the localized text.
            lab_Tips.text = 100 + " " + LanguageHelper.Instance.GetString("GOLD RESURRECT");
            twe_main.Play(true);

            _count = 3;
            lab_Countdown.text = _count.ToString();
            // Worked trace: the label starts at 3. The first tick shows 2 and the second shows 1,
            // each with a sound. The third tick reaches 0, marks the timer stopped and calls
            // setFail.
            _timer = new Timer((t) =>
            {
                _count--;
                if (_count > 0)
                {
                    lab_Countdown.text = _count.ToString();

                    GlobalCore.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Countdown);
                }
                else
                {
                    t.state = TimerStateType.Stop;
                    setFail();
                }
            }, 1, -1, TimerStateType.Normal);
        }

        public void Reset(System.Action success, System.Action fail)
        {
            Reset();

            // Clearing both callbacks before the += ensures only the pair passed to this call is
            // kept from earlier uses of the dialog.
            if (successCallback != null)
            {
                successCallback = null;
            }
            if (failCallback != null)
            {
                failCallback = null;
            }

            successCallback += success;
            failCallback += fail;
        }

        public override void Dispose()
        {
            twe_main.onFinished.Clear();
            UIEventListener.Get(but_Confirm).onPress -= onConfirmButtonPressHandler;
        }

        private void setSuccess()
        {
            GlobalCore.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);

            if (successCallback != null)
            {
                successCallback();
            }
        }

        private void setFail()
        {
            GlobalCore.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);

            if (failCallback != null)
            {
                failCallback();
            }
        }

        private void onUIPlayTweenFinishedHandler()
        {
            // The sound here belongs to the initial "3". Registering the timer at this point is
            // what holds the countdown until the intro tween ends.
            GlobalCore.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Countdown);

            GlobalCore.GetTimeManager.timerManager.Regist(_timer);
        }

        private void onConfirmButtonPressHandler(UnityEngine.GameObject go, bool state)
        {
            if (!state)
            {
                // _timer is null only if Reset never ran. Stopping the timer before setSuccess
                // halts the countdown ahead of reporting success.
                if (_timer != null)
                {
                    _timer.state = TimerStateType.Stop;
                }

                setSuccess();
            }
        }
    }
}
