/*
 * Lets the player browse cars in a 3D scroll view, pick an owned one to drive, or unlock a locked
 * one with debris. Reset reads the saved data, rebuilds the scroll view from its prefab and
 * listens for its selection changes. onChangeSelectHandler turns each change into name, price,
 * stars and lock state. The browsed car is kept in _currentSelectCarID and becomes the saved
 * selectCarID only when Select is pressed. An exchange here, and any purchase granted by UIShop
 * through its static event, both call Reset, so the whole screen is rebuilt from the saved data.
 */
using UnityEngine;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.GameMode;
using ELROREL.Core;
using Assets.Game.Scripts.Model;
using DG.Tweening;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UISelectCar")]
    public class UISelectCar : UIBase
    {
        public GameObject prefab_ScrollView3D;
        private ScrollView3D _scrollView3D;
        public UILabel lab_Gold;
        public UILabel lab_Debris;
        public UILabel lab_CarName;
        public UILabel lab_Tips;
        public UILabel lab_Select;
        public UILabel lab_Exchange;
        public GameObject but_Close;
        public GameObject but_CarBox;
        public GameObject but_Select;
        public GameObject but_Exchange;
        public GameObject but_Shop;
        public GameObject spr_Lock;
        public GameObject eff_CarBox;
        /// <summary>
        /// One object per star level, so index 0 stands for one star and the array length caps the
        /// levels that can be shown.
        /// </summary>
        public GameObject[] go_StarLevels;
        public GameObject guid_Arrow;

        /// <summary>
        /// Car currently centred in the scroll view, which can differ from the saved selection
        /// until Select is pressed.
        /// </summary>
        private int _currentSelectCarID;

        public override void Init ()
        {
			// Each subscription here is undone in Dispose. The static UIShop event matters most:
			// while subscribed, it holds this screen and calls its Reset.
			UIEventListener.Get (but_Close).onPress += onCloseButtonPressHandler;
            UIEventListener.Get(but_CarBox).onPress += onCarBoxButtonPressHandler;
            UIEventListener.Get(but_Select).onPress += onSelectButtonPressHandler;
            UIEventListener.Get(but_Exchange).onPress += onExchangeButtonPressHandler;
            UIEventListener.Get(but_Shop).onPress += onShopButtonPressHandler;
            // A car bought in the shop opened from here shows at once.
            UIShop.onProcessPurchaseHandler += onProcessPurchaseHandler;
        }

        public override void Reset()
        {
            _currentSelectCarID = GameLocalDataHelper.Instance.data.selectCarID;

            lab_Gold.text = GameLocalDataHelper.Instance.data.gold.ToString();
            lab_Debris.text = GameLocalDataHelper.Instance.data.debris.ToString();
            lab_Select.text = LanguageHelper.Instance.GetString("SELECT");

            eff_CarBox.SetActive(GameLocalDataHelper.Instance.data.gold>=300);

            // The old view is destroyed before a new one is made, so repeated Reset calls do not
            // stack views.
            destroyScrollView3D();
            GameObject go = (GameObject)GameObject.Instantiate(prefab_ScrollView3D);
            _scrollView3D = go.GetComponent<ScrollView3D>();
            // The view starts on the saved car, and the handler is then called directly with
            // isUnLock true, so the labels match before any scroll event arrives.
            _scrollView3D.Reset(_currentSelectCarID);
            _scrollView3D.onChangeSelectIdHandler += onChangeSelectHandler;
            onChangeSelectHandler(_currentSelectCarID, true);

            // Shows owned cars over Count()-1. With 4 owned cars and a Count() of 10 it reads 4/9.
            lab_Tips.text = GameLocalDataHelper.Instance.data.ownedCarIDs.Count + "/" + (_scrollView3D.Count()-1);

            guid_Arrow.SetActive(GameLocalDataHelper.Instance.data.guid == 3);
        }

        public override void Dispose()
        {
			UIEventListener.Get (but_Close).onPress -= onCloseButtonPressHandler;
            UIEventListener.Get(but_CarBox).onPress -= onCarBoxButtonPressHandler;
            UIEventListener.Get(but_Select).onPress -= onSelectButtonPressHandler;
            UIEventListener.Get(but_Exchange).onPress -= onExchangeButtonPressHandler;
            UIEventListener.Get(but_Shop).onPress -= onShopButtonPressHandler;
            UIShop.onProcessPurchaseHandler -= onProcessPurchaseHandler;

            destroyScrollView3D();
        }

        private void destroyScrollView3D()
        {
            if (_scrollView3D != null)
            {
                GameObject.Destroy(_scrollView3D.myGameObject);
            }
        }

        /// <summary>
        /// Shows exactly one star object. A starLevel of 3 becomes index 2, so only
        /// go_StarLevels[2] is active, while 0 or a value past the array hides them all.
        /// </summary>
        private void setShowStarLevel(int starLevel)
        {
            starLevel--;
            for (int i = 0; i < go_StarLevels.Length; i++)
            {
                go_StarLevels[i].SetActive(i == starLevel);
            }
        }

        /// <summary>
        /// Called by the scroll view with the centred car and whether it is unlocked. An ID with no
        /// CarModel shows the RANDOM label, 999 and no stars. An unlocked car gets a white name and
        /// Select, and a locked one gets a gray name, Exchange and the lock sprite.
        /// </summary>
        private void onChangeSelectHandler(int selectCarID, bool isUnLock)
        {

            if (selectCarID != _currentSelectCarID)
            {
                _currentSelectCarID = selectCarID;
            }

            CarModel nextCarModel = GlobalRes.Instance.GetCarModel(selectCarID);
            if (nextCarModel != null)
            {
                lab_CarName.text = LanguageHelper.Instance.GetString(nextCarModel.name_EN);
                lab_Exchange.text = nextCarModel.debris.ToString();
                setShowStarLevel(nextCarModel.starLevel);
            }
            else
            {
                lab_CarName.text = LanguageHelper.Instance.GetString("RANDOM");
                lab_Exchange.text = "999";
                setShowStarLevel(0);
            }

            lab_CarName.color = isUnLock ? Color.white : Color.gray;
            but_Select.SetActive(isUnLock);
            but_Exchange.SetActive(!isUnLock);
            spr_Lock.SetActive(!isUnLock);
        }

        /// <summary>
        /// Raised by UIShop after any granted purchase, gold or car, so Reset reloads gold, debris
        /// and the scroll view.
        /// </summary>
        private void onProcessPurchaseHandler()
        {
            Reset();
        }

        /// <summary>
        /// Acts on release (state false), as every press handler here does, then returns to a
        /// freshly reset start screen.
        /// </summary>
        private void onCloseButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                UIStart start = gbb.GetUIManager.OpenUI("UIStart").GetComponent<UIStart>();
                start.Reset();
            }
        }

        /// <summary>
        /// UICarBox gets a callback that reopens and resets this screen, so the player comes back
        /// here with the data updated by the box.
        /// </summary>
        private void onCarBoxButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);

                UICarBox carBox = gbb.GetUIManager.OpenUI("UICarBox").GetComponent<UICarBox>();
                carBox.Reset(() =>
                {
                    UISelectCar selectCar = gbb.GetUIManager.OpenUI("UISelectCar").GetComponent<UISelectCar>();
                    selectCar.Reset();
                });
            }
        }

        private void onSelectButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                // An unchanged choice needs no save or scene load. Only a new car is saved before
                // LoadSceneBySelect(false) runs.
                if (_currentSelectCarID == GameLocalDataHelper.Instance.data.selectCarID)
                {
                    UIStart start = gbb.GetUIManager.OpenUI("UIStart").GetComponent<UIStart>();
                    start.Reset();
                }
                else
                {
                    GameLocalDataHelper.Instance.data.selectCarID = _currentSelectCarID;
                    GameLocalDataHelper.Instance.Save();

                    BaseGameMode.LoadSceneBySelect(false);
                }
            }
        }

        /// <summary>
        /// The checks run in order: missing model, already owned, then too little debris, and the
        /// cost is paid only if all of them pass. Example: 50 debris and a car costing 30 leaves
        /// 20, and the car is added and saved.
        /// </summary>
        private void onExchangeButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                CarModel carModel = GlobalRes.Instance.GetCarModel(_currentSelectCarID);

                if (carModel == null)
                {
                    gbb.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("NOT EXIST"));
                }
                else if (GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(carModel.id))
                {
                    gbb.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("You already have this car"));
                }
                else if (GameLocalDataHelper.Instance.data.debris < carModel.debris)
                {
                    gbb.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("NOT ENOUGH DEBRIS"));
                }
                else
                {
                    GameLocalDataHelper.Instance.data.debris -= carModel.debris;
                    GameLocalDataHelper.Instance.data.ownedCarIDs.Add(carModel.id);
                    GameLocalDataHelper.Instance.Save();

                    // Reset runs before UIGetCar opens, so the labels and scroll view underneath
                    // already show the new car and debris.
                    Reset();

                    gbb.GetUIManager.OpenUI<UIGetCar>("UIGetCar").Show(carModel);
                }
            }
        }

        private void onShopButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                gbb.GetUIManager.OpenUI<UIShop>("UIShop").SwitchUI(UIShopOpenType.Car);
            }
        }
    }
}
