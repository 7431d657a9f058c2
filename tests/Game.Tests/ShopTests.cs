/*
 * Drives the shop through menu presses. StoreService grants a product only after SetPaid marks it.
 * One test checks tab titles, prices and an unpaid car being refused. The other buys a car and
 * gold, then drops the car locally and restores it.
 */
using Play;
using Services;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        [Fact]
        public void ShopTabsShowTitlesAndPricesAndAnUnpaidPurchaseGrantsNothing()
        {
            Menu.Boot();
            Menu.Press("but_PlusGold");
            Assert.Equal("500 GOLD", Menu.Label("ui_ShopGold_0/lab_Title"));
            Assert.Equal("$1.99", Menu.Label("ui_ShopGold_1/lab_Price"));
            Menu.Press("but_SelectCarUI");
            Assert.Null(Host.Find("ui_ShopGold_0"));
            Assert.Equal("TRUCK", Menu.Label("ui_ShopCar_2/lab_Title"));
            Assert.Equal("$2.99", Menu.Label("ui_ShopCar_2/lab_Price"));
            // At boot, car 1 shows as owned and car 2 does not.
            Assert.NotNull(Host.Find("ui_ShopCar_1/gam_Get"));
            Assert.Null(Host.Find("ui_ShopCar_2/gam_Get"));

            Menu.Press("ui_ShopCar_2");
            Assert.Equal(StoreService.UNPAID_ERROR, Menu.Label("UIAlert/lab_Text"));
            // The unpaid purchase shows StoreService's error and adds nothing.
            Assert.DoesNotContain(2, Menu.Data.ownedCarIDs);
        }

        [Fact]
        public void PaidCarAndGoldProductsAreGrantedShownAndACarIsRestored()
        {
            Menu.Boot();
            Menu.Press("but_SelectCar");
            Host.Wait(1f);
            Menu.Press("but_Shop");
            StoreService.SetPaid("car3");
            Menu.Press("ui_ShopCar_3");
            Assert.Contains(3, Menu.Data.ownedCarIDs);
            Assert.Equal("RACER", Menu.Label("UIGetCar/lab_Name"));
            Menu.Press("UIGetCar");
            Assert.NotNull(Host.Find("ui_ShopCar_3/gam_Get"));
            // Owning cars 1 and 3 out of three gives the 2/3 counter.
            Assert.Equal("2/3", Menu.Label("UISelectCar/lab_Tips"));

            Menu.Press("but_SelectGoldUI");
            StoreService.SetPaid("gold1000");
            Menu.Press("ui_ShopGold_1");
            Assert.Equal(1000, Menu.Data.gold);
            Assert.Equal("+1000", Menu.Label("UIGetGold/lab_Gold"));
            Menu.Press("UIGetGold");

            // Removing the car only from memory lets the restore be seen putting it back in the
            // saved "_data" JSON.
            Menu.Data.ownedCarIDs.Remove(3);
            Menu.Press("but_RestorePurchase");
            Assert.Contains("\"ownedCarIDs\":[1,3]", UnityEngine.PlayerPrefs.GetString("_data"));
        }
    }
}
