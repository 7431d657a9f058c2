/*
 * Lets the player set the nickname shown on the ranklist. Reset fills the input with the current
 * nickname. Confirm validates the input, asks for confirmation, and then writes the new name and
 * increments the reset counter on the helper before reporting the score. On success it reopens the
 * ranklist and closes itself; on failure it restores both values. Local data is written in either
 * case.
 */
using System;
using UnityEngine;
using static ELROREL.Core.velvator;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Data;
using UnityEngine.UI;
using Assets.Game.Scripts.DataStruct;
using Assets.Game.Scripts.RaldaZo;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIRanklistNickname")]
    public class UIRanklistNickname : UIBase
    {
        public UILabel lab_Tips;
        public UILabel lab_Confirm;
        public UILabel lab_Cancel;
        public UIInput input_Nickname;
        public GameObject but_Confirm;
        public GameObject but_Cancel;

        public override void Init()
        {
            UIEventListener.Get(but_Confirm).onPress += onConfirmButtonPressHandler;
            UIEventListener.Get(but_Cancel).onPress += onCancelButtonPressHandler;
        }

        public override void Reset()
        {
            lab_Tips.text = LanguageHelper.Instance.GetString("CHANGE NICKNAME");
            lab_Confirm.text = LanguageHelper.Instance.GetString("OK");
            lab_Cancel.text = LanguageHelper.Instance.GetString("NEXT TIME");
            input_Nickname.value = RaldaZoRanklistHelper.Instance.raldazo_Nickname;
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Confirm).onPress -= onConfirmButtonPressHandler;
            UIEventListener.Get(but_Cancel).onPress -= onCancelButtonPressHandler;
        }

        private void onConfirmButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // The checks run in order: empty, plain space, bad word. The first one that fails
                // shows its alert and stops, so nothing on the helper changes.
                if (string.IsNullOrEmpty(input_Nickname.value))
                {
                    GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("NICKNAME CAN NOT BE EMPTY"), null);
                    return;
                }
                if (input_Nickname.value.Contains(" "))
                {
                    GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("NICKNAME CAN NOT CONTAIN SPACES"), null);
                    return;
                }
                if (BadWordFilterHelper.Instance.IsContainsBadWord(input_Nickname.value))
                {
                    GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("BAD WORD"), null);
                    return;
                }

                // The helper is changed only inside this callback, that is, only after the player
                // accepts the confirmation.
                GetUIManager.Confirm().Show(LanguageHelper.Instance.GetString("TIP: THE NICKNAME WILL NOT BE MODIFIED AFTER IT IS CONFIRMED. ARE YOU SURE?"), () =>
                {
                    // Kept so the rollback in the failure branch can put back the previous name.
                    string oldNickname = RaldaZoRanklistHelper.Instance.raldazo_Nickname;
                    RaldaZoRanklistHelper.Instance.raldazo_Nickname = input_Nickname.value;
                    // Raising the counter above zero stops UIRanklist.Reset from opening this
                    // dialog again. On failure it is lowered back, so the dialog reappears next
                    // time.
                    RaldaZoRanklistHelper.Instance.raldazo_ResetNicknameTimes++;
                    // The report is sent with the new nickname already set on the helper.
                    RaldaZoRanklistHelper.Instance.ReportScore((result) =>
                    {
                        if (result)
                        {
                            // Opening and resetting the ranklist refetches the data, so the board
                            // is rebuilt after the nickname change.
                            GetUIManager.OpenUI<UIRanklist>("UIRanklist").Reset();
                            GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                            GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("CHANGE FINISHED"), null);
                        }
                        else
                        {
                            RaldaZoRanklistHelper.Instance.raldazo_Nickname = oldNickname;
                            RaldaZoRanklistHelper.Instance.raldazo_ResetNicknameTimes--;
                            GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("NETWORK ERROR"), null);
                        }
                        // Runs after either branch, so the stored data holds either the new name
                        // and counter or the restored ones.
                        RaldaZoRanklistHelper.Instance.WriteLocalData();
                    });
                }, null);
            }
        }

        /// <summary>
        /// Cancel leaves the nickname and counter untouched, so UIRanklist.Reset opens this dialog
        /// again on its next call.
        /// </summary>
        private void onCancelButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            }
        }
    }
}
