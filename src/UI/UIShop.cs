/*
 * Runs the shop, which has a gold panel and a car panel, and holds the purchase path its items
 * share. UIShopGold and UIShopCar call Buy, which asks StoreService. On payment, onProcessPurchase
 * grants gold or a car, saves once, refreshes every item and raises the static
 * onProcessPurchaseHandler. GetGoldAmount maps a product ID to its gold and also gives the gold
 * items their titles. Restore adds back paid cars that are not yet owned.
 */
using UnityEngine;
using Assets.Game.Scripts.Model;
using Assets.Game.Scripts.Data;
using ELROREL.Core;
using DG.Tweening;
using Services;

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

        /// <summary>
        /// Items are reset by onUpdateHandler after each purchase, each restore and each SwitchUI.
        /// </summary>
        public UIShopGold[] ui_ShopGolds;
        public UIShopCar[] ui_ShopCars;

        /// <summary>
        /// Runs after a paid product is granted, so an open screen can show it.
        /// </summary>
        public static System.Action onProcessPurchaseHandler;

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
        /// Labels and items are always reset first. A type other than Gold or Car does only that.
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

        /// <summary>
        /// The store answers in its callback: a paid product is granted, an unpaid one shows the
        /// store's error text.
        /// </summary>
        public void Buy(string productID)
        {
            StoreService.Buy(productID, (paid, error) =>
            {
                if (paid)
                {
                    onProcessPurchase(productID);
                }
                else
                {
                    gbb.GetUIManager.Alert().Show(error);
                }
            });
        }

        /// <summary>
        /// Gold of a gold product (GlobalRes.ProductID_Golds_500/1000), else 0.
        /// </summary>
        public static int GetGoldAmount(string productID)
        {
            // Null or empty IDs return 0 before any comparison. Example: the ProductID_Golds_1000
            // ID gives 1000, and a car's product ID gives 0.
            if (string.IsNullOrEmpty(productID)) { return 0; }
            if (productID == GlobalRes.Instance.ProductID_Golds_500) { return 500; }
            if (productID == GlobalRes.Instance.ProductID_Golds_1000) { return 1000; }
            return 0;
        }

        /// <summary>
        /// Grants a paid product: its gold, or the car whose productID it is; then saves once and
        /// refreshes the items.
        /// </summary>
        private void onProcessPurchase(string productID)
        {
            // Gold is checked first, so an ID matching both a gold product and a car grants only
            // gold. An ID matching neither grants nothing but still saves, refreshes items and
            // raises the event.
            int gold = GetGoldAmount(productID);
            CarModel carModel = GlobalRes.Instance.GetCarModel(productID);
            if (gold > 0)
            {
                GameLocalDataHelper.Instance.data.gold += gold;
                gbb.GetUIManager.OpenUI<UIGetGold>("UIGetGold").Show("+" + gold);
            }
            else if (carModel != null)
            {
                // A car that is already owned is not added twice, but UIGetCar still shows it.
                if (!GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(carModel.id))
                {
                    GameLocalDataHelper.Instance.data.ownedCarIDs.Add(carModel.id);
                }
                gbb.GetUIManager.OpenUI<UIGetCar>("UIGetCar").Show(carModel);
            }
            GameLocalDataHelper.Instance.Save();
            onUpdateHandler();
            // Raised after the save, so a listener such as UISelectCar's Reset reads the updated
            // data.
            if (onProcessPurchaseHandler != null)
            {
                onProcessPurchaseHandler();
            }
        }

        /// <summary>
        /// The active tab's button gets the gray sprite and the other gets orange, and only the
        /// active tab's arrow shows. openCarUI mirrors this.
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

        /// <summary>
        /// Every item reads its price and ownership again, which is how car items become disabled
        /// once owned.
        /// </summary>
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
                // The store gives back the kept products paid for earlier: the cars.
                StoreService.Restore(productIDs =>
                {
                    // Each restored ID that names a car not yet owned is added, and IDs with no
                    // car model are skipped. One save follows the loop, even when nothing was
                    // added.
                    for (int i = 0; i < productIDs.Length; i++)
                    {
                        CarModel carModel = GlobalRes.Instance.GetCarModel(productIDs[i]);
                        if (carModel != null && !GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(carModel.id))
                        {
                            GameLocalDataHelper.Instance.data.ownedCarIDs.Add(carModel.id);
                        }
                    }
                    GameLocalDataHelper.Instance.Save();
                    onUpdateHandler();
                });
            }
        }

        private void onCloseButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // No data is saved here, because each purchase and restore saves on its own.
                gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            }
        }

    }
}
