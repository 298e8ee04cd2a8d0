/*
 * Exercises the features around the story: the memories gallery, the promote banner and menu
 * links, notification routing, and the ad and analytics paths. Each test drives a game through
 * GameDriver and asserts on three outputs: the screen text, the Unity log lines the driver
 * collects and the reports the local server records. The ad tests seed per-day PlayerPrefs
 * counters and then call Start again, so the game boots with those counters. The no-fill test also
 * sets a static switch on the mobile ads API before the screens that request ads.
 */
using System.Linq;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Memories, the promote banner and the menu's links, push notifications, ads and what reaches the server.
    public class ExtrasTests
    {
        [Fact]
        public void MemoriesShowLockedAndUnlockedPicturesAndOneOpens()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.MemoriesClickEvent");
            // Pictures are keyed by their shown name; ToDictionary throws if two pictures share a
            // name, so memory titles must stay unique.
            var pictures = Object.FindObjectsOfType<DisplayPicture>().ToDictionary(p => p.txtName.text);
            Assert.False(pictures["First day"].imgLock.gameObject.activeSelf);
            // A locked memory shows its lock image and a black game background color; an unlocked
            // one hides the lock.
            Assert.True(pictures["Winter in the cafe"].imgLock.gameObject.activeSelf);
            Assert.Equal(Color.black, pictures["Winter in the cafe"].imgGameBg.color);

            Assert.False(PicturePageScreen.instance.imageView.gameObject.activeInHierarchy);
            // The full-size view stays hidden until a picture is tapped, then shows the texture
            // checked on the next line.
            game.Do("tap DisplayPicture.ImageViewClickEvent");
            Assert.True(PicturePageScreen.instance.imageView.gameObject.activeInHierarchy);
            Assert.Equal("picture_ui_back_picture_first.png", PicturePageScreen.instance.imageView.sprite.texture.name);
        }

        [Fact]
        public void PromoteBannerAndMenuLinksOpenTheirAddresses()
        {
            var game = GameDriver.Guest();
            Assert.Contains("txtButtonName: \"Discover\"", game.Screen);
            // Each of the three taps must log one OpenURL line; they are checked together at the
            // end, so their order is not asserted.
            game.Do("tap PromoteGame.DicoverButtonClickEvent");
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.OurGamesClickEvent");
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.ActuLinkClickEvent");
            Assert.Contains("OpenURL: https://store.example/android/space-story", game.Log);
            Assert.Contains("OpenURL: https://play.google.com/store/apps/dev?id=DEVELOPER_ID", game.Log);
            Assert.Contains("OpenURL: https://news.example/story-game", game.Log);
        }

        [Fact]
        public void NotificationOpensItsPageOnlyForASignedInUser()
        {
            // The constructor boots only to the title screen with no Play tap, so nobody is signed
            // in and the notification must not open its page.
            var game = new GameDriver();
            game.Do("notify page=FREEPA");
            Assert.DoesNotContain("FreeApScreen", game.Screen);

            game.Do("tap TitleScreen.PlayClickEvent");
            // Once Play is tapped, each page value routes to its own screen: FREEPA, BANK and
            // DRESSUP open FreeApScreen, InAppPurchaseScreen and DressUpScreen.
            game.Do("notify page=FREEPA");
            Assert.Contains("FreeApScreen", game.Screen);
            game.Do("notify page=BANK");
            Assert.Contains("InAppPurchaseScreen", game.Screen);
            game.Do("notify page=DRESSUP");
            Assert.Contains("DressUpScreen", game.Screen);
        }

        [Fact]
        public void GameplayShowsTheBannerAndTheChapterStartIsAContentView()
        {
            var game = GameDriver.Guest();
            game.Do("tap DisplayChapter.PlayButtonClickEvent");
            // Two more seconds beyond Do's own two let the banner load and the analytics event be
            // logged.
            game.Run(2f);
            Assert.Contains("GamePlayScreen", game.Screen);
            Assert.Contains(game.Log, l => l.StartsWith("AdMob: banner shown"));
            Assert.Contains(game.Log, l => l.StartsWith("FB: app event fb_mobile_content_view") && l.Contains("\"chapter_start\""));
            // Without consent the banner is asked for non-personalized; it sits at the screen's foot, in dp.
            Assert.Contains(game.Log, l => l.StartsWith("AdMob: banner request") && l.EndsWith("npa=1"));
            // These are exact coordinates, so any change to banner size or screen layout breaks
            // this assert.
            Assert.Contains("AdMob: banner moved to 45, 681", game.Log);
        }

        // With no AdMob fill and the day's Audience Network banners and native ads used up, the failback is asked once.
        [Fact]
        public void FailedBannerAndNativeAdTryTheFailbackOnce()
        {
            var game = GameDriver.Guest();
            // Both keys get today's date from DateTime.Now, so the value matches the day the game
            // checks when it reads the counter.
            PlayerPrefs.SetString("facebook_banner", System.DateTime.Now.ToShortDateString() + "$0");
            PlayerPrefs.SetString("facebook_native", System.DateTime.Now.ToShortDateString() + "$0");
            // Start boots the scene again so the game reads the seeded PlayerPrefs; noFill is set
            // only after that boot.
            game.Start();
            GoogleMobileAds.Api.MobileAds.noFill = true;
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.FreeApClickEvent");
            game.Do("tap FreeApScreen.CloseClickEvent");
            game.Do("tap DisplayChapter.PlayButtonClickEvent");
            game.Run(2f);
            // Exactly two failure lines per kind are expected: the first request and the single
            // failback attempt; a third would mean the failback repeated.
            Assert.Equal(2, game.Log.Count(l => l.StartsWith("AdMob: native ad failed to load")));
            Assert.Equal(2, game.Log.Count(l => l.StartsWith("AdMob: banner failed to load")));
        }

        // The server's interstitial order names chartboost first.
        [Fact]
        public void InterstitialFromTheServersOrderReachesTheAnalyticsAddress()
        {
            var game = GameDriver.Guest();
            // The notification opens the FreeAp screen directly, and closing it shows the
            // interstitial chosen from the server's order.
            game.Do("notify page=FREEPA");
            game.Do("tap FreeApScreen.CloseClickEvent");
            Assert.Contains("Chartboost: interstitial shown at Default", game.Log);
            // The match is on the raw JSON text, so location, adType and adMediator must appear
            // adjacent and in this key order.
            Assert.Contains(game.Server.Reports, r => r.StartsWith("reports/analytics ")
                && r.Contains("\"location\":\"Free PA Screen\",\"adType\":\"Interstitial\",\"adMediator\":\"chartboost\""));
        }

        // With the day's Chartboost interstitials used up, AdMob's show; each one's close is heard.
        [Fact]
        public void EachAdMobInterstitialCloseIsHeard()
        {
            var game = GameDriver.Guest();
            // Only the Chartboost counter is seeded, so the interstitial falls through to AdMob.
            PlayerPrefs.SetString("chartboost_interstitial", System.DateTime.Now.ToShortDateString() + "$0");
            game.Start();
            int closed = 0;
            ThirdParty.Mediation.MediationManager.SharedInstance.OnAdClosed += () => closed++;
            // Two open-and-close rounds must give two AdMob shown lines and two OnAdClosed calls,
            // one close per interstitial.
            for (int i = 0; i < 2; i++) { game.Do("notify page=FREEPA"); game.Do("tap FreeApScreen.CloseClickEvent"); }
            Assert.Equal(2, game.Log.Count(l => l.StartsWith("AdMob: interstitial shown")));
            Assert.Equal(2, closed);
        }
    }
}
