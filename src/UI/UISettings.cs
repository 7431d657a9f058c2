/*
 * Runs the settings screen, which has three containers (settings, help and about), and Reset shows
 * the settings one. Sound, shadow, control and language changes edit GameLocalDataHelper's data in
 * memory and update their button sprites at once, but none of them saves. The data is saved only
 * when Close is pressed while the settings container is active, which also returns to the start
 * screen. From help, Close goes back to the settings container instead.
 */
using UnityEngine;
using Assets.Game.Scripts.Data;
using ELROREL.Core;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UISettings")]
    public class UISettings : UIBase
    {
        public GameObject but_Close;
        public GameObject but_Sound;
        public GameObject but_Help;
        public GameObject but_Shadow;
        public GameObject but_Control;
        public GameObject but_About;
        public GameObject but_GiftCode;

        public UILabel lab_Sound;
        public UILabel lab_Help;
        public UILabel lab_Shadow;
        public UILabel lab_Control;
        public UILabel lab_About;
        public UILabel lab_GiftCode;
        public UILabel lab_Language;
        public UILabel lab_PopList;
        public UILabel lab_Help_Description;
        public UIButton uibut_Sound;
        public UIButton uibut_Shadow;
        public UIButton uibut_Control;

        public UIPopupList pop_Language;

        public GameObject con_Settings;
        public GameObject con_Help;
        public GameObject con_About;

        public TextAsset text_Help_CN;
        public TextAsset text_Help_EN;

        public override void Init()
        {
            UIEventListener.Get(but_Close).onPress += onCloseButtonPressHandler;
            UIEventListener.Get(but_Sound).onPress += onSoundButtonPressHandler;
            UIEventListener.Get(but_Help).onPress += onHelpButtonPressHandler;
            UIEventListener.Get(but_Shadow).onPress += onShadowButtonPressHandler;
            UIEventListener.Get(but_Control).onPress += onControlButtonPressHandler;
            UIEventListener.Get(but_About).onPress += onAboutButtonPressHandler;
            UIEventListener.Get(but_GiftCode).onPress += onGiftCodeButtonPressHandler;
            // The popup's onChange list runs the language handler. Dispose clears this whole list,
            // not just this delegate.
            pop_Language.onChange.Add(new EventDelegate(onLanguagePopupListChangeHandler));
        }

        public override void Reset()
        {
            lab_Sound.text = LanguageHelper.Instance.GetString("SOUND");
            lab_Help.text = LanguageHelper.Instance.GetString("HELP");
            lab_Shadow.text = LanguageHelper.Instance.GetString("SHADOW");
            lab_Control.text = LanguageHelper.Instance.GetString("CONTROL");
            lab_About.text = LanguageHelper.Instance.GetString("ABOUT");
            lab_GiftCode.text = LanguageHelper.Instance.GetString("GIFT CODE");
            lab_Language.text = LanguageHelper.Instance.GetString("LANGUAGE");
            // Language 2 picks the Chinese label and help text. Any other value, including 1,
            // falls back to English.
            lab_PopList.text = GameLocalDataHelper.Instance.data.language == 2 ? "中文" : "ENGLISH";
            lab_Help_Description.text = GameLocalDataHelper.Instance.data.language == 2 ? text_Help_CN.text : text_Help_EN.text;
            // The popup value is taken from the same label, so the popup shows the stored language
            // when the screen opens.
            pop_Language.value = lab_PopList.text;
            con_Settings.SetActive(true);
            con_Help.SetActive(false);
            con_About.SetActive(false);

           
            // Shadow toggling steps between quality levels, so it needs exactly two. With any
            // other count the button is disabled and the stored flag is left as it is.
            if (QualitySettings.names.Length != 2)
            {
                uibut_Shadow.isEnabled = false;
            }

            // Sprites follow the stored flags, so they are correct after a language change or when
            // the screen is reopened.
            setSoundButton();
            setShadowButton();
            setControlButton();
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Close).onPress -= onCloseButtonPressHandler;
            UIEventListener.Get(but_Sound).onPress -= onSoundButtonPressHandler;
            UIEventListener.Get(but_Help).onPress -= onHelpButtonPressHandler;
            UIEventListener.Get(but_Shadow).onPress -= onShadowButtonPressHandler;
            UIEventListener.Get(but_About).onPress -= onAboutButtonPressHandler;
            UIEventListener.Get(but_Control).onPress -= onControlButtonPressHandler;
            UIEventListener.Get(but_GiftCode).onPress -= onGiftCodeButtonPressHandler;
            pop_Language.onChange.Clear();
        }

        private void setSoundButton()
        {
            if (GameLocalDataHelper.Instance.data.isEnableListener)
            {
                uibut_Sound.normalSprite = "but_sound_open";
            }
            else
            {
                uibut_Sound.normalSprite = "but_sound_close";
            }
        }

        private void setShadowButton()
        {
            if (GameLocalDataHelper.Instance.data.isEnableShadow)
            {
                uibut_Shadow.normalSprite = "but_shadow_open";
            }
            else
            {
                uibut_Shadow.normalSprite = "but_shadow_close";
            }
        }

        /// <summary>
        /// Any controlMode other than 0 shows the but_control_1 sprite.
        /// </summary>
        private void setControlButton()
        {
            if (GameLocalDataHelper.Instance.data.controlMode==0)
            {
                uibut_Control.normalSprite = "but_control_0";
            }
            else
            {
                uibut_Control.normalSprite = "but_control_1";
            }
        }

        private void onCloseButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // An active settings container means this is the top page, so Close saves, closes
                // and returns to a reset start screen. Otherwise the help page is showing and
                // Close only switches back to settings.
                if (con_Settings.activeSelf)
                {
                    // The only save on this screen. Sound, shadow, control and language changes
                    // stay in memory until this point.
                    GameLocalDataHelper.Instance.Save();
                    
                    gbb.GetUIManager.CloseUI(myGameObject);
                    UIStart start = gbb.GetUIManager.OpenUI("UIStart").GetComponent<UIStart>();
                    start.Reset();
                }
                else
                {
                    con_Settings.SetActive(true);
                    con_Help.SetActive(false);
                    con_About.SetActive(false);
                }
            }
        }

        private void onSoundButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // Flips the flag and sets the global listener volume to match: 1 when enabled, 0
                // when muted.
                GameLocalDataHelper.Instance.data.isEnableListener = !GameLocalDataHelper.Instance.data.isEnableListener;

                if (GameLocalDataHelper.Instance.data.isEnableListener)
                {
                    AudioListener.volume = 1;
                }
                else
                {
                    AudioListener.volume = 0;
                }
                setSoundButton();
                
            }
        }

        private void onHelpButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                con_Settings.SetActive(false);
                con_Help.SetActive(true);
                con_About.SetActive(false);
            }
        }

        private void onShadowButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // With exactly two quality levels, IncreaseLevel and DecreaseLevel move between
                // them, so the flag tracks which one is active. With any other count nothing
                // changes, but the sprite is still refreshed.
                if (QualitySettings.names.Length == 2)
                {
                    GameLocalDataHelper.Instance.data.isEnableShadow = !GameLocalDataHelper.Instance.data.isEnableShadow;

                    if (GameLocalDataHelper.Instance.data.isEnableShadow)
                    {
                        QualitySettings.IncreaseLevel();
                    }
                    else
                    {
                        QualitySettings.DecreaseLevel();
                    }
                }
                setShadowButton();
                
            }
        }

        private void onControlButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                // 0 becomes 1 and any other value becomes 0, so a stored 2 turns into 0.
                GameLocalDataHelper.Instance.data.controlMode = GameLocalDataHelper.Instance.data.controlMode == 0 ? 1 : 0;
                setControlButton();
            }
        }

        private void onAboutButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // Asks the operating system to open a store page built from
                // Application.identifier. No data changes.
                Application.OpenURL("market://details?id=" + Application.identifier);
            }
        }

        private void onGiftCodeButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // Opens the gift code screen without closing this one.
                gbb.GetUIManager.OpenUI<UIGiftCode>("UIGiftCode").Reset();
            }
        }

        private void onLanguagePopupListChangeHandler()
        {
            // Only the two labels the popup uses are matched, and any other value leaves the
            // language unchanged. Reset then redoes every label and the help text in the chosen
            // language.
            switch (pop_Language.value)
            {
                case "ENGLISH":
                    GameLocalDataHelper.Instance.data.language = 1;
                    break;

                case "中文":
                    GameLocalDataHelper.Instance.data.language = 2;
                    break;
            }
            Reset();
        }
    }
}
