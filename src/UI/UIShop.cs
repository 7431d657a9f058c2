using UnityEngine;
using Assets.Game.Scripts.Model;
using Assets.Game.Scripts.Data;
using ELROREL.Core;
using DG.Tweening;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIShop")]
    public class UIShop : UIBase
    {
        public UILabel lab_Title;

        public GameObject but_Close;
        public GameObject but_SelectGoldUI;
        public GameObject but_SelectCarUI;
        public GameObject but_RestorePurchase;

        public UIButton uibutton_SelectGoldUI;
        public UIButton uibutton_SelectCarUI;

        public UILabel lab_SelectGoldUI;
        public UILabel lab_SelectCarUI;
        public UILabel lab_RestorePurchase;

        public GameObject arrow_Gold;
        public GameObject arrow_Car;
        public GameObject panel_Gold;
        public GameObject panel_Car;

        public UIShopGold[] ui_ShopGolds;
        public UIShopCar[] ui_ShopCars;

        public override void Init()
        {
            UIEventListener.Get(but_Close).onPress += onCloseButtonPressHandler;
            UIEventListener.Get(but_SelectGoldUI).onPress += onSelectGoldUIButtonPressHandler;
            UIEventListener.Get(but_SelectCarUI).onPress += onSelectCarUIButtonPressHandler;
            UIEventListener.Get(but_RestorePurchase).onPress += onRestorePurchaseButtonPressHandler;
        }

        public override void Reset()
        {
            lab_Title.text = LanguageHelper.Instance.GetString("SHOP");
            lab_SelectGoldUI.text = LanguageHelper.Instance.GetString("GOLD");
            lab_SelectCarUI.text = LanguageHelper.Instance.GetString("VEHICLE");
            lab_RestorePurchase.text = LanguageHelper.Instance.GetString("RESTORE PURCHASE");
            // Each item refreshes on every Reset, so ownership changes show whenever the shop is
            // reopened or a tab is switched.
            onUpdateHandler();
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Close).onPress -= onCloseButtonPressHandler;
            UIEventListener.Get(but_SelectGoldUI).onPress -= onSelectGoldUIButtonPressHandler;
            UIEventListener.Get(but_SelectCarUI).onPress -= onSelectCarUIButtonPressHandler;
            UIEventListener.Get(but_RestorePurchase).onPress -= onRestorePurchaseButtonPressHandler;
        }

        /// <summary>
        /// Reset runs first so labels and items are current before the requested tab is shown.
        /// </summary>
        public void SwitchUI(UIShopOpenType type)
        {
            Reset();
            switch (type)
            {
                case UIShopOpenType.Gold:
                    openGoldUI();
                    break;

                case UIShopOpenType.Car:
                    openCarUI();
                    break;
            }
        }

        public void Buy(string productID)
        {

        }

        /// <summary>
        /// The active tab uses the gray sprite and its arrow; the inactive tab uses orange.
        /// </summary>
        private void openGoldUI()
        {
            panel_Gold.SetActive(true);
            panel_Car.SetActive(false);
            uibutton_SelectGoldUI.normalSprite = "but_gray";
            uibutton_SelectCarUI.normalSprite = "but_orange";
            arrow_Gold.SetActive(true);
            arrow_Car.SetActive(false);
        }

        private void openCarUI()
        {
            panel_Gold.SetActive(false);
            panel_Car.SetActive(true);
            uibutton_SelectGoldUI.normalSprite = "but_orange";
            uibutton_SelectCarUI.normalSprite = "but_gray";
            arrow_Gold.SetActive(false);
            arrow_Car.SetActive(true);
        }

        private void onUpdateHandler()
        {
            for (int i = 0; i < ui_ShopGolds.Length; i++)
            {
                ui_ShopGolds[i].Reset();
            }

            for (int i = 0; i < ui_ShopCars.Length; i++)
            {
                ui_ShopCars[i].Reset();
            }
        }

        private void onSelectGoldUIButtonPressHandler(GameObject go, bool state)
        {
  
            if (!state)
            {
                SwitchUI(UIShopOpenType.Gold);
            }
        }

        private void onSelectCarUIButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                SwitchUI(UIShopOpenType.Car);
            }
        }

        private void onRestorePurchaseButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
            }
        }

        private void onCloseButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // Closes the shop only, without reopening any other screen.
                gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            }
        }

    }
}
