/*
 * Runs the gift-code dialog: releasing the confirm button sends a non-empty code through
 * RaldaZoAdsHelper.SubmitGiftCode, and the result callback either grants rewards or shows a
 * localized alert. A status of "0" makes the callback parse reward tokens of the form
 * [word:number] out of gcd.data, apply each gold or car reward to GameLocalDataHelper data, and
 * save once at the end. Other statuses only map to alert texts. Init subscribes the two button
 * handlers and Dispose removes the same ones. The dialog closes right after SubmitGiftCode
 * returns, not from inside the result callback.
 */
using System;
using System.Text.RegularExpressions;

using ELROREL.Core;

using Assets.Game.Scripts.Data;

namespace Assets.Game.Scripts.UI
{
    [UnityEngine.AddComponentMenu("Game/UI/UIGiftCode")]
    public class UIGiftCode : UIBase
    {
        /// <summary>
        /// 提示文本（请输入积分码）。
        /// </summary>
        public UILabel lab_Tips;
        /// <summary>
        /// 确定按钮文本（提交）。
        /// </summary>
        public UILabel lab_Confirm;
        /// <summary>
        /// 取消按钮文本（取消）。
        /// </summary>
        public UILabel lab_Cancel;

        /// <summary>
        /// 确定按钮。
        /// </summary>
        public UnityEngine.GameObject but_Confirm;
        /// <summary>
        /// 取消按钮。
        /// </summary>
        public UnityEngine.GameObject but_Cancel;
        
        /// <summary>
        /// 积分码输入框。
        /// </summary>
        public UIInput input_GiftCode;

        public override void Init()
        {
            // UIEventListener's onPress fires on both press-down (true) and release (false), which
            // is why the handlers below check the flag.
            UIEventListener.Get(but_Confirm).onPress += onConfirmButtonPressHandler;
            UIEventListener.Get(but_Cancel).onPress += onCancelButtonPressHandler;
        }

        public override void Reset()
        {

            // The labels are looked up through LanguageHelper each time Reset runs, so they follow
            // whatever language is current at that point.
            lab_Tips.text = LanguageHelper.Instance.GetString("PLEASE ENTER CODE");
            lab_Confirm.text = LanguageHelper.Instance.GetString("SUBMIT");
            lab_Cancel.text = LanguageHelper.Instance.GetString("CANCEL");
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Confirm).onPress -= onConfirmButtonPressHandler;
            UIEventListener.Get(but_Cancel).onPress -= onCancelButtonPressHandler;
        }

        private void onConfirmButtonPressHandler(UnityEngine.GameObject go, bool state)
        {
            // Acting only on release (state false) means one tap submits once instead of twice.
            if (!state)
            {
                // A null or empty code shows an alert and is never submitted. A code made only of
                // spaces is not empty, so it still goes to the server.
                if (string.IsNullOrEmpty(input_GiftCode.value))
                {
                    GlobalCore.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("CAN NOT BE EMPTY"));
                }
                else
                {
                    RaldaZoAdsHelper.Instance.SubmitGiftCode(input_GiftCode.value, (gcd) =>
                    {
                        switch (gcd.status)
                        {
                            case "0"://积分码使用成功
                                // Matches tokens such as "[gold:50]" or "[car:3]": lowercase
                                // letters, a colon, then digits. For data "ok[gold:50][car:3]" the
                                // loop runs twice.
                                System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(@"\[[a-z]+:\d+\]");
                                System.Text.RegularExpressions.MatchCollection mc = rg.Matches(gcd.data);
                                string tmpMatchStr = string.Empty;
                                string[] tmpMatchStrItems = new string[2];
                                foreach (System.Text.RegularExpressions.Match item in mc)
                                {
                                    tmpMatchStr = item.Value;
                                    // Stripping the brackets turns "[gold:50]" into "gold:50",
                                    // which Split gives as {"gold", "50"}.
                                    tmpMatchStr = tmpMatchStr.Trim('[');
                                    tmpMatchStr = tmpMatchStr.Trim(']');
                                    tmpMatchStrItems = tmpMatchStr.Split(':');
                                    if (tmpMatchStrItems != null && tmpMatchStrItems.Length == 2)
                                    {
                                        // Keys other than "gold" and "car" match the pattern but
                                        // are skipped without any message.
                                        switch (tmpMatchStrItems[0])
                                        {
                                            case "gold"://返回金币
                                                int tmpGold = 0;
                                                // If the digits overflow int, TryParse sets tmpGold
                                                // to 0, so nothing is added but "+0" is still shown.
                                                int.TryParse(tmpMatchStrItems[1], out tmpGold);

                                                GameLocalDataHelper.Instance.data.gold += tmpGold;
                                                GlobalCore.GetUIManager.OpenUI<UIGetGold>("UIGetGold").Show("+" + tmpGold);
                                                RaldaZoAdsHelper.Instance.StatisticsGoldAdd(tmpGold, 2, string.Empty);
                                                break;
                                            case "car"://返回汽车
                                                int tmpID = -1;
                                                // TryParse writes 0 on failure, replacing the -1
                                                // start value. A car is granted only if GlobalRes
                                                // returns a model for the resulting id.
                                                int.TryParse(tmpMatchStrItems[1], out tmpID);

                                                Model.CarModel tmpModel = GlobalRes.Instance.GetCarModel(tmpID);
                                                if (tmpModel != null)
                                                {
                                                    // A car that is already owned is not added again,
                                                    // but the UIGetCar screen still opens for it.
                                                    if (!GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(tmpModel.id))
                                                    {
                                                        GameLocalDataHelper.Instance.data.ownedCarIDs.Add(tmpModel.id);
                                                    }
                                                    GlobalCore.GetUIManager.OpenUI<UIGetCar>("UIGetCar").Show(tmpModel);
                                                }
                                                break;
                                        }
                                    }
                                }
                                // One Save covers every token in this response. It runs only for
                                // status "0", so the error statuses change nothing.
                                GameLocalDataHelper.Instance.Save();
                                break;
                            // These statuses all share the "Code error" alert. A status not listed
                            // in this switch produces no feedback at all.
                            case "-1":
                            case "1":
                            case "2":
                            case "3":
                            case "4":
                            case "8":
                                GlobalCore.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("Code error"));
                                break;
                            case "5":
                                GlobalCore.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("Code expired"));
                                break;
                            case "6":
                                GlobalCore.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("You have used the code"));
                                break;
                            case "7":
                                GlobalCore.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("Code already used"));
                                break;
                            case "9":
                                GlobalCore.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("Network anomaly"));
                                break;
                        }
                    });
                    GlobalCore.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                }
            }
        }

        private void onCancelButtonPressHandler(UnityEngine.GameObject go, bool state)
        {
            // Cancel closes the dialog on release without submitting anything.
            if (!state)
            {
                GlobalCore.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            }
        }
    }
}
