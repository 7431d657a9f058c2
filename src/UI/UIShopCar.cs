/*
 * Shows one shop entry for the car in its id field: the car's name, its store price and whether it
 * is owned. On release it buys the car through the parent shop. Reset disables the button and
 * shows the gam_Get marker once the car is owned, and the shop calls Reset after purchases and
 * restores.
 */
using UnityEngine;
using Assets.Game.Scripts.Model;
using Assets.Game.Scripts.Data;
using ELROREL.Core;
using Services;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIShopCar")]
    public class UIShopCar : UIBase
    {
        public UIShop shop;
        /// <summary>
        /// Car ID looked up in GlobalRes. Its model's productID is what gets bought.
        /// </summary>
        public int id;

        public UILabel lab_Title;
        public UILabel lab_Price;
        public UILabel lab_Get;
        public GameObject gam_Get;

        public UIButton myUIButton;

        public override void Init()
        {
            UIEventListener.Get(myGameObject).onPress += onPressHandler;
        }

        public override void Reset()
        {
            lab_Get.text = LanguageHelper.Instance.GetString("GET");
            CarModel carModel = GlobalRes.Instance.GetCarModel(id);
            // With no model for id, the title and price keep their previous text, but the
            // ownership check below still runs.
            if (carModel != null)
            {
                // The car's name and the store's price of its product.
                lab_Title.text = LanguageHelper.Instance.GetString(carModel.name_EN);
                lab_Price.text = StoreService.GetPrice(carModel.productID);
            }


            // An owned car disables the button, and gam_Get is shown exactly when the button is
            // disabled.
            myUIButton.isEnabled = !GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(id);

            gam_Get.SetActive(!myUIButton.isEnabled);
        }

        public override void Dispose()
        {
            UIEventListener.Get(myGameObject).onPress -= onPressHandler;
        }

        private void onPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // Ownership is checked again on press. An owned car only raises an alert, and a
                // missing model does nothing.
                if (GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(id))
                {
                    gbb.GetUIManager.Alert().Show("You already have this car");
                }
                else
                {
                    CarModel carModel = GlobalRes.Instance.GetCarModel(id);
                    if (carModel != null)
                    {
                        shop.Buy(carModel.productID);
                    }
                }
                
            }
        }
    }
}
