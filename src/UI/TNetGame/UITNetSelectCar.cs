/*
 * Lets the player pick a car from a 3D scroll view and edit their nickname, and saves both to
 * local data. Reset rebuilds the scroll view from the saved selection and hooks its
 * selection-change event to the name, star and lock display. Releasing the select button saves the
 * chosen id and, when a room is attached, pushes it to that room. Close and select both close this
 * UI and reactivate the room UI if uiRoom is set.
 */
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.UI;
using ELROREL.Core.Sound;
using ELROREL.Core.Manager;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Model;
using Assets.Game.Scripts.TNetGame;
using Assets.Game.Scripts.TNetGame.Room;


namespace Assets.Game.Scripts.UI.TNetGame
{
    [AddComponentMenu("Game/UI/TNetGame/UITNetSelectCar")]
    public class UITNetSelectCar : UIBase
    {
        /// <summary>
        /// The room UI reactivated on close. Reset(UITNetRoom) assigns it after the base Reset has
        /// run, and it stays null when the panel is opened without one.
        /// </summary>
        public UITNetRoom uiRoom;
        public GameObject prefab_ScrollView3D;

        public UILabel lab_Nickname;
        public UILabel lab_Select;
        public UILabel lab_CarName;
        public UILabel lab_Tips;

        public UIInput input_Nickname;

        public GameObject but_Close;
        public GameObject but_Select;
        public GameObject sprite_Lock;

        public GameObject[] go_StarLevels;

        private int _currentSelectCarID;
        private ScrollView3D _scrollView3D;


        // UI基类函数

        public override void Init()
        {
            // Init runs from Awake, so these handlers are added once and removed in Dispose, while
            // Reset may run many times.
            UIEventListener.Get(but_Close).onPress += onCloseButtonPressHandler;
            UIEventListener.Get(but_Select).onPress += onSelectButtonPressHandler;

            input_Nickname.onSubmit.Add(new EventDelegate(onInputNicknameSubmitHandler));
        }

        public override void Reset()
        {
            lab_Nickname.text = LanguageHelper.Instance.GetString("NICKNAME");
            lab_Select.text = LanguageHelper.Instance.GetString("SELECT");

            input_Nickname.value = GameLocalDataHelper.Instance.data.nickname;
            _currentSelectCarID = GameLocalDataHelper.Instance.data.selectCarID;

            // Every Reset makes a fresh scroll view, so any earlier one is destroyed first and the
            // handler is attached only to the new instance.
            destroyScrollView3D();
            _scrollView3D = Instantiate(prefab_ScrollView3D).GetComponent<ScrollView3D>();
            _scrollView3D.Reset(_currentSelectCarID);
            _scrollView3D.onChangeSelectIdHandler += onChangeSelectIDHandler;
            // Called directly so the name, stars and lock show the saved car at once; the saved
            // car is treated as unlocked.
            onChangeSelectIDHandler(_currentSelectCarID, true);

            // Shows owned cars over one less than the scroll view's count: 3 owned cars and 9
            // entries reads 3/8.
            lab_Tips.text = GameLocalDataHelper.Instance.data.ownedCarIDs.Count + "/" + (_scrollView3D.Count() - 1);
        }

        public void Reset(UITNetRoom uiRoom)
        {
            Reset();
            this.uiRoom = uiRoom;
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Close).onPress -= onCloseButtonPressHandler;
            UIEventListener.Get(but_Select).onPress -= onSelectButtonPressHandler;
            input_Nickname.onSubmit.Clear();
            destroyScrollView3D();
        }


        private void destroyScrollView3D()
        {
            if (_scrollView3D != null)
            {
                Destroy(_scrollView3D.myGameObject);
            }
        }

        private void setShowStarLevel(int starLevel)
        {
            // Turns the 1-based level into an index so only the matching star object is active:
            // level 3 lights index 2, and level 0 gives -1 and hides them all.
            starLevel--;
            for (int i = 0; i < go_StarLevels.Length; i++)
            {
                go_StarLevels[i].SetActive(i == starLevel);
            }
        }

        private void onChangeSelectIDHandler(int selectCarID, bool isUnLock)
        {
            if (_currentSelectCarID != selectCarID)
            {
                _currentSelectCarID = selectCarID;
            }

            // When no model is found, the RANDOM branch runs with star level 0, so no stars show.
            CarModel carModel = GlobalRes.Instance.GetCarModel(selectCarID);
            if (carModel != null)
            {
                lab_CarName.text = LanguageHelper.Instance.GetString(carModel.name_EN);
                setShowStarLevel(carModel.starLevel);
            }
            else
            {
                lab_CarName.text = LanguageHelper.Instance.GetString("RANDOM");
                setShowStarLevel(0);
            }
            lab_CarName.color = isUnLock ? Color.white : Color.gray;

            // Locked cars hide the select button, so only unlocked ids can be saved.
            sprite_Lock.SetActive(!isUnLock);
            but_Select.SetActive(isUnLock);
        }

        private void onCloseButtonPressHandler(GameObject go, bool state)
        {
            // Acts on release (state false), not on press down.
            if (!state)
            {
                gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                if (uiRoom != null)
                {
                    uiRoom.myGameObject.SetActive(true);
                }
            }
        }

        private void onSelectButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // Saving and the room sync run only when the choice has changed; the UI closes
                // either way.
                if (_currentSelectCarID != GameLocalDataHelper.Instance.data.selectCarID)
                {
                    GameLocalDataHelper.Instance.data.selectCarID = _currentSelectCarID;
                    GameLocalDataHelper.Instance.Save();
                    if (uiRoom != null && uiRoom.room != null)
                    {
                        // The room is updated after the save, using the value from the GameMode
                        // helper rather than _currentSelectCarID directly.
                        uiRoom.room.SetMineRoomPlayerData(GameMode.BaseGameMode.GetSelectCarID());
                    }
                }
                gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                if (uiRoom != null)
                {
                    uiRoom.myGameObject.SetActive(true);
                }
            }
        }

        private void onInputNicknameSubmitHandler()
        {
            // Checks run in order: empty, contains a space, then the bad-word filter. Only input
            // that passes all three is saved and synced to the lobby.
            if (string.IsNullOrEmpty(input_Nickname.value))
            {
                gbb.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("NICKNAME CAN NOT BE EMPTY"), null);
            }
            else if (input_Nickname.value.Contains(" "))
            {
                gbb.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("NICKNAME CAN NOT CONTAIN SPACES"), null);
            }
            else if (BadWordFilterHelper.Instance.IsContainsBadWord(input_Nickname.value))
            {
                gbb.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("BAD WORD"), null);
            }
            else
            {
                GameLocalDataHelper.Instance.data.nickname = input_Nickname.value;
                GameLocalDataHelper.Instance.Save();
                TNetLobbyManager.SyncTNetPlayerNameAndServerName();
            }
            // Runs on every path, so a rejected entry reverts to the last saved nickname.
            input_Nickname.value = GameLocalDataHelper.Instance.data.nickname;
        }
    }
}
