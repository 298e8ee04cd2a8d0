/*
 * Covers the energy menu, the bank's in-app purchases through IAPManager, the pending-purchase
 * file IAP.txt in game.DataDir, and the free-energy screen with its calendar, random and daily
 * chests. The ads on that screen go through MediationManager. Time is moved forward with game.Run
 * or UnityEngine.Loop.Run so that countdowns and reward displays can be checked. A fresh guest
 * starts with 10/10 energy and 2 premium energy, and the energy sums below build on that.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ThirdParty.IAP;
using ThirdParty.Mediation;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// True if any log line contains the text anywhere, not only at its start.
        /// </summary>
        static bool Logged(GameDriver game, string text) { return game.Log.Any(l => l.Contains(text)); }

        [Fact]
        public void MenuShowsSessionEnergyAndCloses()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            Assert.Contains("txtEnergy: \"10/10\"", game.Screen);
            Assert.Contains("txtEnergyPremium: \"2\"", game.Screen);

            game.Do("tap MenuScreen.MenuScreenClickEvent");
            Assert.DoesNotContain("MenuScreen", game.Screen);
            Assert.Contains("ChapterScreen", game.Screen);
        }

        [Fact]
        public void BankShowsServerProductsAndAnUnpaidPurchaseGrantsNothing()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.BankClickEvent");
            string bank = game.Screen;
            Assert.Contains("txtName: \"10 energy\"", bank);
            Assert.Contains("txtName: \"120 energy\"", bank);
            // Inside the InAppPurchaseScreen block, each line is indented two spaces. The regex
            // skips any such lines and then needs the 50 energy product's name, amount, price and
            // "+25" banner in that order; the plus sign is escaped.
            Assert.Matches("InAppPurchaseScreen: InAppPurchaseScreen\n(  .*\n)*  txtName: \"50 energy\"\n  txtAmount: \"50\"\n  txtPurchaseAmount: \"3,99 €\"\n  txtBanner: \"\\+25\"", bank);

            // The second product is the 120 energy pack. The store declines it, the failure reason
            // is shown, and no IAP.txt is written, so nothing is left to send again.
            game.Do("tap DisplayInApp#2.InAppPurchaseClickEvent");
            Assert.True(Logged(game, "IAP: purchase of energy_120 sent to the store"));
            Assert.Contains("txtMessage: \"PurchaseFailureReason: PaymentDeclined\"", game.Screen);
            Assert.False(File.Exists(Path.Combine(game.DataDir, "IAP.txt")));

            game.Do("tap PopupScreen.OkayClickEvent");
            game.Do("tap InAppPurchaseScreen.CloseClickEvent");
            // Closing the bank shows an interstitial, and premium energy is still the starting 2.
            Assert.True(Logged(game, "interstitial shown"));
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            Assert.Contains("txtEnergyPremium: \"2\"", game.Screen);
        }

        [Fact]
        public void PendingPurchaseIsSentAgainAtStartAndKeptWhenTheServerRefuses()
        {
            var game = GameDriver.Guest();
            string pending = Path.Combine(game.DataDir, "IAP.txt");
            // Each pending line holds a product id, a token and a transaction id, separated by
            // spaces.
            File.WriteAllText(pending, "energy_50 token1 transaction1\n");

            game.Start();
            Assert.Contains("The purchase could not be verified.", game.Screen);
            // The server refused the purchase, so the file is left byte for byte as it was and
            // stays pending.
            Assert.Equal("energy_50 token1 transaction1\n", File.ReadAllText(pending));
        }

        [Fact]
        public void UnknownProductFailureNamesTheProduct()
        {
            // The driver is built only so the IAPManager singleton exists; the handler keeps the
            // reason text that comes with the failure.
            new GameDriver();
            string reason = null;
            IAPManager.SharedInstance.OnInAppPurchaseFailed += (r, show) => reason = r;
            IAPManager.SharedInstance.BuyConsumable("energy_999");
            Assert.Contains("energy_999", reason);
        }

        [Fact]
        public void FreeEnergyChestsCalendarAndAds()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.FreeApClickEvent");
            string screen = game.Screen;
            Assert.Contains("randomChestAmountText: \"???\"", screen);
            Assert.Contains("randomeChestTimerText: \"OPEN\"", screen);
            Assert.Contains("txtCalendarRewardName: \"Day 1\"", screen);
            Assert.Contains("txtCalendarTimer: \"OPEN\"", screen);
            // Three calendar rewards use the normal prefab before anything is claimed.
            Assert.Equal(3, Regex.Matches(screen, "calendarRewardNormalPrefab\\(Clone\\)").Count);
            Assert.Contains("NativeAd-FreePA(Clone): NativeAdView\n    admob: NativeAdViewAdmob", screen);

            // Today's calendar chest first, without a video: day 1 gives 1.
            game.Do("tap FreeApScreen.ClaimCalendarChestClickEvent");
            // "No" declines the extra video. After 2 seconds the reward shows x1 and the calendar
            // timer restarts near 24 hours.
            game.Do("tap PopupScreen.NoClickEvent");
            game.Run(2);
            Assert.Contains("amountText: \"x1\"", game.Screen);
            Assert.Matches("txtCalendarTimer: \"23:59:\\d\\d\"", game.Screen);
            Assert.Contains("calendarRewardGrayPrefab(Clone)", game.Screen);
            game.Run(6);

            // The random chest: a rewarded video, then the server's chest.
            game.Do("tap FreeApScreen.OpenSafeWinsClickEvent");
            Assert.True(Logged(game, "Unity Ads: show"));
            // Opening the random chest plays a rewarded video and starts a countdown just under
            // ten minutes.
            Assert.Matches("randomeChestTimerText: \"00:09:\\d\\d\"", game.Screen);
            game.Run(2);
            // The random chest's amount is decided by the server, so it is read as a single digit
            // from the reward display.
            int won = int.Parse(Regex.Match(game.Screen, "amountText: \"x(\\d)\"").Groups[1].Value);
            game.Run(6);

            game.Do("tap FreeApScreen.CloseClickEvent");
            Assert.True(Logged(game, "interstitial shown"));
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            // Premium energy is the starting 2, plus 1 from the calendar chest, plus what the
            // random chest gave; for example, 2 + 1 + 4 = 7.
            Assert.Contains("txtEnergyPremium: \"" + (2 + 1 + won) + "\"", game.Screen);

            // With nothing ready, the next start's chapter list shows no chest notice.
            game.Start();
            Assert.Contains("\"Season 1\"", game.Screen);
            // The chest animation on the chapter list is inactive because no chest is ready after
            // the restart.
            Assert.False(ChapterScreen.instance.chestAnimation.activeSelf);
        }

        [Fact]
        public void CalendarChestWithVideoAddsTheVideoReward()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.FreeApClickEvent");
            game.Do("tap FreeApScreen.ClaimCalendarChestClickEvent");
            Assert.Contains("Watch a video to get 2 more energy?", game.Screen);
            game.Do("tap PopupScreen.OkayClickEvent");
            game.Run(2);
            // Accepting the video adds its 2 to day 1's 1, so x3 is shown.
            Assert.Contains("amountText: \"x3\"", game.Screen);
        }

        [Fact]
        public void RandomChestOpenedBeforeTheServerSaysReadyShowsTheServerError()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.FreeApClickEvent");
            game.Do("tap FreeApScreen.ClaimCalendarChestClickEvent");
            game.Do("tap PopupScreen.NoClickEvent");
            game.Run(6);
            game.Do("tap FreeApScreen.OpenSafeWinsClickEvent");
            game.Run(6);

            // The client's own countdown runs out while the server's clock has hardly moved.
            UnityEngine.Loop.Run(600f, 1f);
            Assert.Contains("randomeChestTimerText: \"OPEN\"", game.Screen);
            game.Do("tap FreeApScreen.OpenSafeWinsClickEvent");
            // The client shows OPEN, but the server refuses and its message is shown as is.
            Assert.Contains("txtMessage: \"The chest is not ready yet.\"", game.Screen);
        }

        [Fact]
        public void RandomChestWaitsForTodaysCalendarChest()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.FreeApClickEvent");
            // Before today's calendar chest is claimed, the random chest is refused without any ad
            // being shown.
            game.Do("tap FreeApScreen.OpenSafeWinsClickEvent");
            Assert.Contains("txtTitle: \"Not yet\"", game.Screen);
            Assert.Contains("txtMessage: \"This chest is not ready yet.\"", game.Screen);
            Assert.False(Logged(game, "Unity Ads: show"));
        }

        [Fact]
        public void DailyChestShowsItsAmountAndOpens()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.FreeApClickEvent");
            Assert.Contains("dailyRewardAmountText: \"10\"", game.Screen);
            Assert.Contains("dailyRewardTimerText: \"OPEN\"", game.Screen);

            // With no video to show, the choice to watch one leaves nothing waiting for a video.
            var mediation = MediationManager.SharedInstance;
            // mediationData is private, so reflection reaches the rewarded-video setup. Emptying
            // the Android order and its fallback leaves no video source to show.
            var videos = ((ConfigBig.Mediation)typeof(MediationManager).GetField("mediationData", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(mediation)).setup.rewardVideo;
            videos.order.android.Clear();
            videos.failback.android = null;
            game.Do("tap FreeApScreen.OpenDailyEarningClickEvent");
            game.Do("tap PopupScreen.OkayClickEvent");
            // A null handler means the failed video left nothing waiting to grant a reward later.
            Assert.Null(mediation.OnRewardedVideoWatchedCompletely);

            game.Do("tap FreeApScreen.OpenDailyEarningClickEvent");
            Assert.Contains("txtMessage: \"Watch a video to get more energy?\"", game.Screen);
            game.Do("tap PopupScreen.NoClickEvent");
            // Declining the video on the second try gives x1, and the daily timer restarts near 24
            // hours.
            game.Run(2);
            Assert.Contains("amountText: \"x1\"", game.Screen);
            Assert.Matches("dailyRewardTimerText: \"23:59:\\d\\d\"", game.Screen);
        }

        [Fact]
        public void ChestNoticeOnTheChapterListOpensFreeEnergy()
        {
            var game = GameDriver.Guest();
            // A fresh guest has a ready chest, so the notice is shown. Tapping it hides the notice
            // and opens the free-energy screen with the random chest still unopened.
            Assert.True(ChapterScreen.instance.chestAnimation.activeInHierarchy);
            game.Do("tap ChapterScreen.OnChestIconClickEvent");
            Assert.False(ChapterScreen.instance.chestAnimation.activeSelf);
            Assert.Contains("FreeApScreen", game.Screen);
            Assert.Contains("randomChestAmountText: \"???\"", game.Screen);
        }
    }
}
