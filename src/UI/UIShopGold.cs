using UnityEngine;
using Assets.Game.Scripts.Data;
using ELROREL.Core;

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

        public override void Reset()
        {
        }


        public override void Dispose()
        {
            UIEventListener.Get(myGameObject).onPress -= onPressHandler;
        }

        private void onPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // The purchase is handled by the shop; this entry only supplies its product id.
                shop.Buy(productID);
            }
        }
    }
}
