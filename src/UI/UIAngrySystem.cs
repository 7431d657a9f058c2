/*
 * Drives the on-screen anger meter and the click minigame, fed by AngrySystem events. Reset
 * subscribes to the anger-value, click-count and timer events. Update moves the meter toward the
 * latest value by one point per frame, lights fire at 100, and fades the meter once no change has
 * arrived for a second. A static instance set in Init lets static commands show, hide, reset and
 * close this panel from elsewhere; each of them returns early when no instance exists.
 */
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.Sound;
using ELROREL.Core.UI;
using Assets.Game.Scripts.GameLogicSystem;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Player;


namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIAngrySystem")]
    public class UIAngrySystem : UIBase
    {
        /// <summary>
        /// Assigned in Init, that is on Awake. The static reset, show, hide and destroy commands go
        /// through it.
        /// </summary>
        private static UIAngrySystem _Instance;

        public ParticleSystem par_Fire;
        public ParticleSystem par_Click;

        public UIPlayTween pt_ClickNumber;
        public UIWidget wid_AngryValueProgressBar;
        public UIProgressBar pb_AngryValueProgressBar;
        public UIProgressBar pb_CountdownProgressBar;
        public UILabel lab_ClickNumber;
        public UILabel lab_Time;
        public UILabel lab_Tips;
        public GameObject but_LeftClick;
        public GameObject but_RightClick;
        public GameObject pan_AngryOperation;
        public AudioSource audio_Background;
        public Transform tran_AngryBox;

        /// <summary>
        /// Seconds left before the meter starts fading; set to 1 on every value change.
        /// </summary>
        private float _angryValueTimer;
        /// <summary>
        /// The shown value in percent, stepped toward _targetAngryValue by Update.
        /// </summary>
        private int _currentAngryValue;
        private int _targetAngryValue;


        public override void Init()
        {
            _Instance = this;

            pt_ClickNumber.resetOnPlay = true;

            UIEventListener.Get(but_LeftClick).onClick += onLeftRightClickButtonClickHandler;
            UIEventListener.Get(but_RightClick).onClick += onLeftRightClickButtonClickHandler;

            UIEventListener.Get(but_LeftClick).onPress += onLeftRightClickButtonPressHandler;
            UIEventListener.Get(but_RightClick).onPress += onLeftRightClickButtonPressHandler;
        }

        public override void Reset()
        {
            lab_Time.text = LanguageHelper.Instance.GetString("TIME");
            lab_Tips.text = LanguageHelper.Instance.GetString("Crazy click 60 times to blow up your opponent");

            pan_AngryOperation.SetActive(false);
            audio_Background.Stop();

            // ClearHandler runs before this panel's three handlers are added.
            AngrySystem.Instance.ClearHandler();
            AngrySystem.Instance.onAngryValueChange += onAngryValueChangeHandler;
            AngrySystem.Instance.onClickNumberChange += onClickNumberChangeHandler;
            AngrySystem.Instance.onClickTimerUpdate += onClickTimerUpdateHandler;

            ResetAngryValue();
            ResetAngryOperation();
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_LeftClick).onClick -= onLeftRightClickButtonClickHandler;
            UIEventListener.Get(but_RightClick).onClick -= onLeftRightClickButtonClickHandler;

            UIEventListener.Get(but_LeftClick).onPress -= onLeftRightClickButtonPressHandler;
            UIEventListener.Get(but_RightClick).onPress -= onLeftRightClickButtonPressHandler;
        }


        private void Update()
        {
            // The value only climbs, one point per frame: going from 0 to a target of 40 takes 40
            // frames. The bar shows value/100.
            if (_currentAngryValue < _targetAngryValue)
            {
                _currentAngryValue++;
                pb_AngryValueProgressBar.value = _currentAngryValue / 100.0f;
            }
            else
            {
                // Fire starts once the shown value is exactly 100 and is not already playing.
                if (_currentAngryValue == 100 && !par_Fire.isPlaying)
                {
                    par_Fire.Play();
                }

                // fadeout
                if (_angryValueTimer <= 0.0f)
                {
                    // After the 1-second hold, alpha drops by deltaTime each frame, so a fully
                    // visible bar fades out in about one second.
                    if (wid_AngryValueProgressBar.alpha > 0.0f)
                    {
                        wid_AngryValueProgressBar.alpha -= Time.deltaTime;
                    }
                }
                else
                {
                    _angryValueTimer -= Time.deltaTime;
                }
            }
        }

        private void onAngryValueChangeHandler(int currentAngryValue, int totalAngryValue)
        {
            // Each update restarts the hold and makes the meter fully visible. totalAngryValue is
            // not used.
            _angryValueTimer = 1.0f;
            if (_targetAngryValue != currentAngryValue)
            {
                _targetAngryValue = currentAngryValue;
            }

            if (wid_AngryValueProgressBar.alpha < 1.0f)
            {
                wid_AngryValueProgressBar.alpha = 1.0f;
            }
        }

        private void onClickNumberChangeHandler(int number)
        {
            // Uses NGUI colour markup: 12 clicks shows 12-60 with HIT in red.
            lab_ClickNumber.text = number + "-" + 60 + "[ff0000]" + "HIT" + "[-]";
            pt_ClickNumber.Play(true);

            // The box scale is 1 plus five times clicks/100, capped at 1 before scaling: 0 clicks
            // gives 1, 60 gives 4, and 100 or more gives 6.
            float per = number / 100.0f;
            float scale = (per > 1.0f ? 1.0f : per) * 5.0f + 1.0f;
            tran_AngryBox.localScale = new Vector3(scale, scale, scale);
        }

        private void onClickTimerUpdateHandler(float per)
        {
            pb_CountdownProgressBar.value = per;
        }

        private void onLeftRightClickButtonClickHandler(GameObject go)
        {
            // Each click adds one to the count in AngrySystem, and the new count comes back
            // through onClickNumberChange.
            AngrySystem.Instance.PlusClickNumber();
        }

        private void onLeftRightClickButtonPressHandler(GameObject go, bool state)
        {
            // On press down, the click particles start if they are idle, and the click sound plays
            // on every press.
            if (state)
            {
                if (!par_Click.isPlaying)
                {
                    // 这是为了第一次的时候特效太慢了
                    par_Click.Simulate(0.0f, true, true);
                    par_Click.Play();
                }

                gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Angry_Click, 1f, 1f);
            }
        }


        // 在这里面使用静态命令的目的是，让静态成为这个脚本的一部分，而不像Manager单例那样全局使用

        public static void ResetAngryValue()
        {
            if (_Instance == null)
            {
                return;
            }

            _Instance.wid_AngryValueProgressBar.alpha = 0.0f;
            _Instance._angryValueTimer = 0.0f;
            _Instance._currentAngryValue = _Instance._targetAngryValue = 0;

            _Instance.par_Fire.Stop();
        }

        public static void ResetAngryOperation()
        {
            if (_Instance == null)
            {
                return;
            }

            _Instance.pb_CountdownProgressBar.value = 0.0f;
            _Instance.tran_AngryBox.localScale = Vector3.one;

            _Instance.par_Click.Stop();
        }

        public static void ShowAngryOperation()
        {
            if (_Instance == null)
            {
                return;
            }

            _Instance.pan_AngryOperation.SetActive(true);
            _Instance.pb_CountdownProgressBar.value = 0.0f;
            _Instance.lab_ClickNumber.text = string.Empty;
            _Instance.audio_Background.Play();
            // Other effect sounds are stopped while the minigame's background audio plays.
            gbb.GetSoundManager.StopEF();

            // Both resets run after the panel is shown, so each round starts with a hidden, empty
            // meter, a zero countdown and a unit-scale box.
            ResetAngryValue();
            ResetAngryOperation();
        }

        public static void HideAngryOperation()
        {
            if (_Instance == null)
            {
                return;
            }

            _Instance.pan_AngryOperation.SetActive(false);
            _Instance.audio_Background.Stop();
        }


        public static void CreateUIAngrySystem()
        {
            // Opens the panel and resets it, and the reset subscribes it to AngrySystem.
            gbb.GetUIManager.OpenUI("UIAngrySystem").GetComponent<UIAngrySystem>().Reset();
        }

        public static void DestroyUIAngrySystem()
        {
            if (_Instance == null)
            {
                return;
            }

            gbb.GetUIManager.CloseUIAndClearUIBuffer(_Instance.myGameObject);
        }
    }
}
