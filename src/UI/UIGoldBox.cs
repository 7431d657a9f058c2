/*
 * Drives a treasure-box reward screen. Reset(int, Action) shows the current gold and the pending
 * amount, then plays the "create" animation. Pressing Open hides that button, plays the sound and
 * starts the "open" animation. OnOpenAnimationFinishedHandler is meant to run when that animation
 * ends: it starts the particles and the tween. When the tween finishes, the gold is credited and
 * saved, and Continue appears. Continue closes the screen and then invokes the caller's handler.
 * Because gold is credited only when the tween finishes, closing the screen earlier grants
 * nothing.
 */
using ELROREL.Core;

using Assets.Game.Scripts.Data;

namespace Assets.Game.Scripts.UI
{
    [UnityEngine.AddComponentMenu("Game/UI/UIGoldBox")]
    public class UIGoldBox : UIBase
    {
        /// <summary>
        /// 开启宝箱音效。
        /// </summary>
        public UnityEngine.AudioClip sound_GoldBox;

        /// <summary>
        /// 动画组件。
        /// </summary>
        public UnityEngine.Animator ani_GoldBox;

        /// <summary>
        /// 总金币文本。
        /// </summary>
        public UILabel lab_Gold;
        /// <summary>
        /// 获得的金币文本。
        /// </summary>
        public UILabel lab_GetGold;

        /// <summary>
        /// 开启按钮。
        /// </summary>
        public UnityEngine.GameObject but_Open;
        /// <summary>
        /// 继续按钮。
        /// </summary>
        public UnityEngine.GameObject but_Continue;

        /// <summary>
        /// 开启宝箱获得金币特效。
        /// </summary>
        public UnityEngine.ParticleSystem par_GetGold;

        /// <summary>
        /// 开启宝箱获得金币动画组件。
        /// </summary>
        public UIPlayTween twn_GetGold;

        /// <summary>
        /// 获得了的金币数量。
        /// </summary>
        public int getGold;

        /// <summary>
        /// 点击继续按钮处理（可不传）。
        /// </summary>
        public System.Action onContinueHandler;

        public override void Init()
        {
            // resetOnPlay makes the gold tween restart from its beginning each time a box is
            // opened.
            twn_GetGold.resetOnPlay = true;
            twn_GetGold.onFinished.Add(new EventDelegate(onUIPlayTweenFinished));

            UIEventListener.Get(but_Open).onPress += onOpenButtonPressHandler;
            UIEventListener.Get(but_Continue).onPress += onContinueButtonPressHandler;
        }

        public override void Reset()
        {
            // Clearing the handler here is what lets the overload's += leave exactly one handler.
            // Calling the parameterless Reset alone leaves no handler.
            if (onContinueHandler != null)
            {
                onContinueHandler = null;
            }

            lab_Gold.text = GameLocalDataHelper.Instance.data.gold.ToString();
            but_Open.SetActive(true);
            but_Continue.SetActive(false);

            par_GetGold.Stop();

            ani_GoldBox.Play("create");
        }

        public void Reset(int getGold, System.Action onContinueHandler)
        {
            // This must run before the += below, because the base Reset clears onContinueHandler
            // and would remove the handler just added.
            Reset();

            this.getGold = getGold;
            lab_GetGold.text = "+" + getGold.ToString();

            this.onContinueHandler += onContinueHandler;
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Open).onPress -= onOpenButtonPressHandler;
            UIEventListener.Get(but_Continue).onPress -= onContinueButtonPressHandler;
        }

        /// <summary>
        /// 开启宝箱动画播放事件（为特效所用）。
        /// </summary>
        public void OnOpenAnimationFinishedHandler()
        {
            par_GetGold.Play();
            twn_GetGold.Play(true);
        }

        private void onUIPlayTweenFinished()
        {
            // For example, with 120 gold and getGold 30, the label becomes 150 and the new total
            // is saved at once.
            GameLocalDataHelper.Instance.data.gold += getGold;
            GameLocalDataHelper.Instance.Save();

            lab_Gold.text = GameLocalDataHelper.Instance.data.gold.ToString();
            but_Continue.SetActive(true);
        }

        private void onOpenButtonPressHandler(UnityEngine.GameObject go, bool state)
        {
            if (!state)
            {
                but_Open.SetActive(false);

                GlobalCore.GetSoundManager.PlayEF(sound_GoldBox);
                ani_GoldBox.Play("open");
            }
        }

        private void onContinueButtonPressHandler(UnityEngine.GameObject go, bool state)
        {
            if (!state)
            {
                // The screen is closed before the handler runs, so the handler can open other UI
                // without this screen still in the way.
                GlobalCore.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                if (onContinueHandler != null)
                {
                    onContinueHandler();
                }
            }
        }
    }
}
