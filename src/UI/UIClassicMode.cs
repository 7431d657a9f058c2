/*
 * Mode selection screen: the arrow buttons cycle through the pictures in modes and show the
 * matching localized mode name, and other buttons start the game or open the start or dub screens.
 * The chosen index lives in the static SelectGameModeId, so it persists between openings and any
 * code can read it. setSelectGameModeId wraps that index into range before each use. Reset
 * relabels the screen and shows the guide arrow while the saved guide step is below 2; starting a
 * game raises the step to 2.
 */
using UnityEngine;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIClassicMode")]
    public class UIClassicMode : UIBase
    {
        /// <summary>
        /// Static, so both values survive closing the screen; the mode index starts at 1.
        /// </summary>
        public static int SelectMapId = 0;
        public static int SelectGameModeId = 1;

        public UILabel lab_StartGame;
        public UILabel lab_Dub;
        public UILabel lab_Title;
        public UILabel lab_GameMode;
        public GameObject but_Back;
        public GameObject but_StartGame;
        public GameObject but_LeftArrow;
        public GameObject but_RightArrow;
        public GameObject but_Dub;
        public UITexture mode;
        public UIPlayTween pt_Mode;
        public Texture2D[] modes;
        public GameObject guid_Arrow;

        public override void Init()
        {
            pt_Mode.resetOnPlay = true;
            UIEventListener.Get(but_Back).onPress += onBackButtonPressHandler;
            UIEventListener.Get(but_StartGame).onPress += onStartGameButtonPressHandler;
            UIEventListener.Get(but_LeftArrow).onPress += onLeftArrowButtonPressHandler;
            UIEventListener.Get(but_RightArrow).onPress += onRightArrowButtonPressHandler;
            UIEventListener.Get(but_Dub).onPress += onDubButtonPressHandler;
        }

        public override void Reset()
        {
            lab_StartGame.text = Data.LanguageHelper.Instance.GetString("START GAME");
            lab_Dub.text = Data.LanguageHelper.Instance.GetString("DUB");
            lab_Title.text = Data.LanguageHelper.Instance.GetString("SELECT MODE");

            setSelectGameModeId();

            guid_Arrow.SetActive(Data.GameLocalDataHelper.Instance.data.guid < 2);
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Back).onPress -= onBackButtonPressHandler;
            UIEventListener.Get(but_StartGame).onPress -= onStartGameButtonPressHandler;
            UIEventListener.Get(but_LeftArrow).onPress -= onLeftArrowButtonPressHandler;
            UIEventListener.Get(but_RightArrow).onPress -= onRightArrowButtonPressHandler;
            UIEventListener.Get(but_Dub).onPress -= onDubButtonPressHandler;
        }

        void setSelectGameModeId()
        {
            // Wraps out-of-range indexes: with five textures, moving left from 0 gives -1, which
            // becomes 4, and moving right from 4 gives 5, which becomes 0.
            if (SelectGameModeId < 0)
            {
                SelectGameModeId = modes.Length - 1;
            }
            else if (SelectGameModeId > modes.Length - 1)
            {
                SelectGameModeId = 0;
            }

            mode.mainTexture = modes[SelectGameModeId];
            // Resizes the texture widget to the new picture's pixel size, then replays the mode
            // tween from its start.
            mode.MakePixelPerfect();

            lab_GameMode.text = getGameModeString(SelectGameModeId);

            pt_Mode.Play(true);
        }

        string getGameModeString(int id)
        {
            // Names map to ids by position and pair with the modes textures by index; an id
            // outside 0..4 shows the literal "None".
            switch (id)
            {
                case 0:
                    return Data.LanguageHelper.Instance.GetString("RANDOM");
                case 1:
                    return Data.LanguageHelper.Instance.GetString("ENDLESS MODE");
                case 2:
                    return Data.LanguageHelper.Instance.GetString("OCCUPY MODE");
                case 3:
                    return Data.LanguageHelper.Instance.GetString("DESTROY MODE");
                case 4:
                    return Data.LanguageHelper.Instance.GetString("COLLECTION MODE");
                default:
                    return "None";
            }
        }

        void onBackButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                ELROREL.Core.gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                // Back returns to the start screen and resets it.
                ELROREL.Core.gbb.GetUIManager.OpenUI<UIStart>("UIStart").Reset();
            }
        }

        void onStartGameButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                // The guide step is raised to 2 but never lowered if it is already higher.
                if(Data.GameLocalDataHelper.Instance.data.guid < 2)
                {
                    Data.GameLocalDataHelper.Instance.data.guid = 2;
                }

                ELROREL.Core.gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);

                // Loads the scene with true; the car box's continue button passes false.
                GameMode.BaseGameMode.LoadSceneBySelect(true);
            }
        }

        void onLeftArrowButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                SelectGameModeId--;
                setSelectGameModeId();
            }
        }

        void onRightArrowButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                SelectGameModeId++;
                setSelectGameModeId();
            }
        }

        void onDubButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                // Uses CloseUI instead of CloseUIAndClearUIBuffer, unlike the back and start
                // buttons.
                ELROREL.Core.gbb.GetUIManager.CloseUI(myGameObject);
                ELROREL.Core.gbb.GetUIManager.OpenUI<Dub.UIDub>("Dub/UIDub").Reset();
            }
        }

        void onGameModeMenuItemClickHandler(ELROREL.UI.MyMenuItem item)
        {
            item.parent.CloseMenu();
            // The mode id comes from the menu item's GameObject name; a non-numeric name makes
            // TryParse set 0, and setSelectGameModeId then wraps the result.
            int.TryParse(item.myGameObject.name, out SelectGameModeId);
            setSelectGameModeId();
        }
    }
}
