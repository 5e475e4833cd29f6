/*
 * Drives an in-process Phone through the coin, gem and gift stores, the ad handler and table-code
 * sharing. Each test checks the screen, the in-memory `Globals` profile, and the rows
 * `DatabaseManager` reads back. `Phone.Console` captures what an action prints, which is how the
 * ads, the gem store answer and sharing are observed.
 */
using System.Linq;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>Shop, store, ads, and sharing the table code.</summary>
    public class ShopTests
    {
        const string Coins = "Content/CoinsPanel/Pack";

        [Fact]
        public void CoinsStore_AsksToConfirm_PaysGemsAddsCoins_SavesAndSends_AndDisablesPacksTooDear()
        {
            var phone = Phone.User(Phone.NewName()).Click("StoreButton");
            // A new user has 1000 gems, so the 2000 pack is disabled. Declining the 100 pack
            // leaves the gems untouched.
            Assert.Contains("Pack2000/Background/PurchaseBtn/CoinPurchaseButton: button (disabled)", phone.Show());
            phone.Click(Coins + "100/Background/PurchaseBtn/CoinPurchaseButton").Click("NoButton");
            Assert.Equal(1000, Globals.profileDetails.Gems);

            phone.Click(Coins + "100/Background/PurchaseBtn/CoinPurchaseButton");
            Assert.Contains("\"12,000\" COINS FOR \"100\" JEMS", phone.Text("MessageText"));
            // Confirming pays 100 gems, leaving 900 saved, and adds 12,000 coins. The 500 pack
            // stays enabled because 900 covers it.
            phone.Click("YesButton", 0.5f);
            Assert.Equal(900, Phone.Find<DatabaseManager>().ReadTable<PlayerProfile>().Single().Gems);
            Assert.Contains("Pack500/Background/PurchaseBtn/CoinPurchaseButton: button \"500\"", phone.Show());

            // The backend got the new balance: a profile fetch brings it back.
            phone.Click("ShopPanel/BoxParent/Box/CloseButton").Click("ProfileButton", 0.5f);
            // 1000 + 12,000 = 13000 coins and 900 gems come back from the profile fetch.
            Assert.Equal("13000", phone.Text("CoinsLabel/Label"));
            Assert.Equal("900", phone.Text("GemsLabel/Label"));
        }

        [Fact]
        public void GemsStore_TheStoreAnswersUnpaid_AndOnlyAPaidAnswerAddsGems()
        {
            var phone = Phone.Guest().Click("StoreButton").Click("JemsToggle");
            var printed = Phone.Console(() => phone.Click("Pack500/Background/PurchaseBtn/GemPurchaseButton"));
            Assert.Contains("not paid", printed);
            Assert.Equal(1000, Globals.profileDetails.Gems);

            // The flag is reset in `finally`, so later tests see the unpaid answer again even if
            // the click throws. The paid answer adds 500 gems: 1000 → 1500.
            StoreStandIn.AnswerPaid = true;
            try { phone.Click("Pack500/Background/PurchaseBtn/GemPurchaseButton"); }
            finally { StoreStandIn.AnswerPaid = false; }
            Assert.Equal(1500, Phone.Find<DatabaseManager>().ReadTable<PlayerProfile>().Single().Gems);
        }

        [Fact]
        public void GiftStore_BuysAGiftWithCoins_ShowsItsCounter_AndDisablesGiftsTooDear()
        {
            var phone = Phone.Guest().Click("StoreButton").Click("GiftToggle");
            Assert.Contains("PRINCESS_CROWN/BuyGiftButton: button (disabled)", phone.Show());
            phone.Click("HEART/BuyGiftButton");
            Assert.Contains("BUY \"HEART\" AS A GIFT", phone.Text("MessageText"));
            phone.Click("YesButton");
            // HEART costs 100 coins (1000 → 900). Its counter is 1 both on screen and in the saved
            // gift table.
            Assert.Equal("1", phone.Text("HEART/GiftCounter/Text"));
            Assert.Equal(900, Globals.profileDetails.Coins);
            Assert.Equal(1, Phone.Find<DatabaseManager>().ReadTable<GiftDetails>().Single(g => g.GiftName == "HEART").GiftCounter);
        }

        [Fact]
        public void RewardedVideo_PaysTenCoins()
        {
            var phone = Phone.Guest();
            Assert.Contains("rewarded video shown", Phone.Console(() => phone.Click("RewardedVideoAddButton")));
            // A guest's 1000 coins plus the ten-coin reward.
            Assert.Equal("1010", phone.Text("CoinsLabel/Label"));
        }

        [Fact]
        public void Banner_IsShownOnTheMenu_AndRemovedWhenAGameStarts()
        {
            Phone phone = null;
            Assert.Contains("banner shown", Phone.Console(() => phone = Phone.Guest()));
            Assert.Contains("interstitial shown", Phone.Console(() => Phone.Find<AdMobAdsHandler>().REQ_InterstitialAd()));
            Assert.Contains("banner destroyed", Phone.Console(() => phone.Click("PlayLocalButton").Click("PassAndPlayButton")));
        }

        [Fact]
        public void PrivateTableCode_IsShownAndShared()
        {
            var phone = Phone.Guest().Click("PrivateTableButton").Click("CreateRoomButton");
            var code = phone.Text("LabelBox/Label");
            // No Plus clicks leave the bet at 50, hence the `_B50` suffix after the six digits.
            Assert.Matches("^[0-9]{6}_B50$", code);
            Assert.Contains("[Share] Share code with your freinds: " + code, Phone.Console(() => phone.Click("TableCodeShareButton")));
        }
    }
}
