using GamePlayer;
using UnityEngine;
using Xunit;

// Promos: the server's promo data brings the tuning's sale; once the player has spun the game's
// count of spins, the lobby's show queues it, the game downloads its asset bundle and opens the
// popup (PromoV2) that the bundle holds.
public class PromoTests
{
    // The sale's product in the billing catalog and the tuning's skus.
    static void SaleProduct(GameServer.Server server)
    {
        server.Draws = new System.Random(5);
        // No quests: 40 spins would complete the Player's first quest.
        server.QuestList = "# no quests\n";
        Prime31.GoogleIABStandIn.AddProduct("coins_499", "$4.99", "USD");
        var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
        tuning["skus"] = "coins_499\t4.99";
        // No daily challenges: 20 spins complete the spin challenge, whose popup pays as it closes itself.
        tuning["_dc"] = "";
        server.TuningJson = tuning.ToString();
    }

    // A new player spins 40 times in the first machine and goes back to the lobby: the sale's
    // popup opens with its package's price. A double tap on its buy button, paid once, buys and
    // grants the package once: the popup holds its buttons while the purchase runs. The package's
    // stamp goes on the popup's loyalty card.
    [Fact]
    public void TheSaleShowsInTheLobbyAfterTheSpinCountAndADoubleTapBuysItOnce()
    {
        Host.Reset();
        GameServer.Server server = null;
        try
        {
            server = TestScene.FirstStart(SaleProduct);
            Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
            while (DataPersister.instance._data.numSpins < 40)
            {
                UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
                ui.Handle_spinButtonButtonDownEvent();
                ui.Handle_spinButtonButtonUpEvent(null);
                Assert.True(Host.RunUntil(TestScene.InFirstMachine, 20f));
            }
            UiManager.instance.GoBack();

            PromoV2 promo = null;
            Assert.True(Scenes.Run(() => (promo = Object.FindObjectOfType<PromoV2>()) != null && promo._isShown, 20f));
            Assert.Equal("sale", promo._info._id);
            Assert.Equal("$4.99", promo.transform.Find("Package/Price").GetComponent<TMPro.TextMeshProUGUI>().text);

            PersistedData data = DataPersister.instance._data;
            double coins = data.numCoins;
            double package = promo._info._comboInfo[0].GetIAPPackageData().FinalCoinAmount();
            GameObject stamp = promo._loyaltyPanel.transform.Find("Star0/Fill").gameObject;
            Assert.False(stamp.activeSelf);
            Prime31.GoogleIABStandIn.PayNextPurchase();
            TestScene.Tap(promo, "Package/Buy");
            Host.Frame();
            TestScene.Tap(promo, "Package/Buy");
            Assert.True(Scenes.Run(() => data.numCoins > coins, 10f));
            bool stamped = false;
            Scenes.Run(() => (stamped |= stamp.activeSelf) && false, 2f);
            Assert.Equal(coins + package, (double)data.numCoins);
            Assert.True(stamped);
            Assert.Equal(1, (int)data.loyaltyStars);
        }
        finally
        {
            // The promos' static state back to waiting for data, as in a new process.
            PromoManager.ResetState();
            Prime31.GoogleIABStandIn.Reset();
            TestScene.Unload(server);
        }
    }
}
