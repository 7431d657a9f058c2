/*
 * Offers a rewarded video to resurrect and reports the outcome through two caller-supplied
 * callbacks. A watched video closes the panel and runs the success callback. A failed ad shows an
 * alert whose callback closes the panel and runs the fail callback, and the close button does the
 * same directly.
 */
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.UI;
using ELROREL.Core.Manager;
using ELROREL.Core.Sound;
using Assets.Game.Scripts.Data;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIAdsResurrection")]
    public class UIAdsResurrection : UIBase
    {
        public UILabel lab_Tips;

        public GameObject but_VideoAd;
        public GameObject but_Close;

        /// <summary>
        /// Set by Reset(success, fail). Either may be null, and a null callback is skipped.
        /// </summary>
        public System.Action successCallback;
        public System.Action failCallback;


        public override void Init()
        {
            UIEventListener.Get(but_VideoAd).onPress += onVideoAdButtonPressHandler;
            UIEventListener.Get(but_Close).onPress += onCloseButtonPressHandler;
        }

        public override void Reset()
        {
            lab_Tips.text = LanguageHelper.Instance.GetString("WATCH VIDEO RESURRECT");
        }

        public void Reset(System.Action success, System.Action fail)
        {
            Reset();
            successCallback = success;
            failCallback = fail;
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_VideoAd).onPress -= onVideoAdButtonPressHandler;
            UIEventListener.Get(but_Close).onPress -= onCloseButtonPressHandler;
        }


        private void setSuccess()
        {
            // In both setSuccess and setFail, the panel is closed before the callback runs.
            gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            if (successCallback != null)
            {
                successCallback();
            }
        }

        private void setFail()
        {
            gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            if (failCallback != null)
            {
                failCallback();
            }
        }

        // Event Handle

        private void onVideoAdButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // 发起激励视频广告
                but_VideoAd.SetActive(false);
                // The video button has just been hidden, so only one request can be out at a time.
                // The result arrives later through this lambda.
                RaldaZoAdsHelper.Instance.ShowVideoAd(1004, (result, error, rewards) =>
                {
                    // Closed while the ad was pending: the close has run the fail callback already.
                    if (myGameObject == null)
                    {
                        return;
                    }
                    if (result)
                    {
                        setSuccess();
                    }
                    else
                    {
                        // On failure the error text is shown and setFail is passed as the alert's
                        // callback, so the fail path runs through the alert.
                        gbb.GetUIManager.Alert().Show(error, setFail);
                    }
                });
            }
        }

        private void onCloseButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // Closing without watching counts as a failure.
                setFail();
            }
        }
    }
}
