/*
 * Shows one gold product with its gold amount and store price, and buys it through the parent shop
 * on release.
 */
using UnityEngine;
using Assets.Game.Scripts.Data;
using ELROREL.Core;
using Services;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIShopGold")]
    public class UIShopGold : UIBase
    {
        public UIShop shop;
        public string productID;
        public UILabel lab_Title;
        public UILabel lab_Price;

        public override void Init()
        {
            UIEventListener.Get(myGameObject).onPress += onPressHandler;
        }

        /// <summary>
        /// The title is the product's gold; the price is the store's.
        /// </summary>
        public override void Reset()
        {
            // Example: the 500 product reads "500 " followed by the localized GOLD, and an unknown
            // ID reads 0.
            lab_Title.text = UIShop.GetGoldAmount(productID) + " " + LanguageHelper.Instance.GetString("GOLD");
            lab_Price.text = StoreService.GetPrice(productID);
        }


        public override void Dispose()
        {
            UIEventListener.Get(myGameObject).onPress -= onPressHandler;
        }

        private void onPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // The gold is granted later by UIShop, once the store confirms payment.
                shop.Buy(productID);
            }
        }
    }
}
