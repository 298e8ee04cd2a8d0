/*
 * Drives the game through a GameDriver by tapping named click events, then checks the text dump in
 * game.Screen and the lines in game.Log; the flows covered are settings, My account, language, the
 * rate prompt, the update popup and support. Each test builds its own driver. A later game.Start()
 * acts as a restart, so whatever is still there afterwards must have been stored by the game. Some
 * tests read private fields by reflection or set static Server switches.
 */
using System;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsShowTheNameAndKeepTheSwitchesAfterARestart()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            game.Do("tap SettingsScreen.MyAccountClickEvent");
            // Signing up with a name gives the Settings screen an account name to show in its My
            // account label.
            game.SignUp(name: "Robin");
            game.Do("tap MyAccountScreen.CloseClickEvent");

            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            // The label wraps the account name in italic rich-text tags, so the check matches the
            // markup exactly.
            Assert.Contains("\"My account <i>(Robin)</i>\"", game.Screen);
            Assert.Contains("musicToggle: (on)", game.Screen);
            // Music was on just before; one tap each is expected to turn both music and background
            // effects off, as the checks after the restart confirm.
            game.Do("tap SettingsScreen.EnableMusicClickEvent");
            game.Do("tap SettingsScreen.EnableBackgroundClickEvent");
            // Tapping the screen's own backdrop closes it, which the next check proves.
            game.Do("tap SettingsScreen.SettingsScreenClickEvent");
            Assert.DoesNotContain("SettingsScreen", game.Screen);

            // After the restart, the name and both switches can only come from what the game
            // saved.
            game.Start();
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            Assert.Contains("\"My account <i>(Robin)</i>\"", game.Screen);
            Assert.Contains("musicToggle: (off)", game.Screen);
            Assert.Contains("backgroundEffectToggle: (off)", game.Screen);
        }

        [Fact]
        public void SettingsSlideAwayWhenLeavingForSupport()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            // The tap goes to Player.Commands directly and the driver then advances exactly 0.4
            // seconds, so the panel's position is sampled at a fixed point of its slide.
            Player.Commands.Run("tap SettingsScreen.SupportClickEvent");
            game.Run(0.4f);
            // rectTransform is private, so it is read by reflection from the SettingsScreen
            // singleton.
            var panel = (RectTransform)typeof(SettingsScreen).GetField("rectTransform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SettingsScreen.instance);
            // An anchored y equal to the screen height means the panel has moved a full screen up
            // and is out of view.
            Assert.Equal(UnityEngine.Screen.height, panel.anchoredPosition.y);
        }

        [Fact]
        public void ChangingTheLanguageFromMyAccountReloadsTheChapterList()
        {
            var game = GameDriver.Guest();
            Assert.Contains("\"Chapter 1\"", game.Screen);
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            game.Do("tap SettingsScreen.MyAccountClickEvent");
            game.Do("tap MyAccountScreen.ChangeLanguageClickEvent");
            Assert.Contains("\"Français\"", game.Screen);
            // "#2" picks the second DisplayLanguage entry, which the checks before and after
            // expect to be French.
            game.Do("set DisplayLanguage#2.tgl on");
            game.Do("tap LanguageScreen.UpdateLanguageClickEvent");

            // MyAccount closes only once the server has cleared the avatar's cache.
            Assert.DoesNotContain("MyAccountScreen", game.Screen);
            Assert.DoesNotContain("LanguageScreen", game.Screen);
            // The chapter titles come back in French, so the list was fetched again after the
            // change.
            Assert.Contains("\"Chapitre 1\"", game.Screen);

            // The language in use shows on My account and is ticked on the list, which can switch back.
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            game.Do("tap SettingsScreen.MyAccountClickEvent");
            Assert.Contains("Language: \"Français\"", game.Screen);
            game.Do("tap MyAccountScreen.ChangeLanguageClickEvent");
            Assert.Contains("fr: (on)", game.Screen);
            // "#1" switches back to the first entry, and the chapter list returns to English.
            game.Do("set DisplayLanguage#1.tgl on");
            game.Do("tap LanguageScreen.UpdateLanguageClickEvent");
            Assert.Contains("\"Chapter 1\"", game.Screen);
        }

        /// <summary>
        /// The game reads this stored local time at the next Start to decide whether the prompt is
        /// due. For example, 2 days gives a time two days before now.
        /// </summary>
        static void RatePromptShownDaysAgo(int days)
        {
            PlayerPrefs.SetString("last_rate_shown_at", DateTime.Now.AddDays(-days).ToString());
        }

        [Fact]
        public void RateUsOpensTheStore()
        {
            var game = GameDriver.Guest();
            // A fresh guest never sees the prompt, because nothing has been stored yet.
            Assert.DoesNotContain("RateUs", game.Screen);
            RatePromptShownDaysAgo(2);
            game.Start();
            Assert.Contains("\"Rate Story Game\"", game.Screen);
            game.Do("tap RateUs.OnRateClickEvent");
            // The driver logs the store link as an OpenURL line instead of opening it.
            Assert.Contains("OpenURL: https://store.example/android/story-game", game.Log);
            Assert.DoesNotContain("RateUs", game.Screen);
        }

        [Fact]
        public void RateUsLaterWaitsLongerAndNeverStopsThePrompt()
        {
            var game = GameDriver.Guest();
            RatePromptShownDaysAgo(2);
            game.Start();
            game.Do("tap RateUs.OnLaterClickEvent");
            Assert.DoesNotContain("RateUs", game.Screen);

            // After "Later", 6 days is still too soon but 8 days is enough, so the wait is now
            // somewhere between those.
            RatePromptShownDaysAgo(6);
            game.Start();
            Assert.DoesNotContain("RateUs", game.Screen);
            RatePromptShownDaysAgo(8);
            game.Start();
            Assert.Contains("RateUs", game.Screen);
            game.Do("tap RateUs.OnCancelClickEvent");

            // After Cancel, even 15 days brings no prompt.
            RatePromptShownDaysAgo(15);
            game.Start();
            Assert.DoesNotContain("RateUs", game.Screen);
            // No OpenURL line at all shows that neither Later nor Cancel went to the store.
            Assert.DoesNotContain(game.Log, l => l.StartsWith("OpenURL"));
        }

        [Fact]
        public void UpdatePromptForcedStaysAndNotForcedLetsTheGameGoOn()
        {
            // Server.UpdateRequired is static and would affect every driver built afterwards, so
            // the finally block clears it even when an assertion fails.
            try
            {
                Server.UpdateRequired = "2.0.0";
                Server.UpdateForce = true;
                // A plain new GameDriver goes through launch, where the version check shows the
                // popup before the title screen.
                var game = new GameDriver();
                Assert.Contains("\"A new version is needed to go on playing.\"", game.Screen);
                // A forced update has no Later button, and the popup stays after the store link
                // opens, so the title screen never appears.
                Assert.DoesNotContain("btnLater", game.Screen);
                game.Do("tap UpdatePopup.UpdateClickEvent");
                Assert.Contains("OpenURL: https://store.example/android/story-game", game.Log);
                Assert.Contains("UpdatePopup", game.Screen);
                Assert.DoesNotContain("TitleScreen", game.Screen);

                Server.UpdateForce = false;
                game = new GameDriver();
                // Without the force switch the popup offers Later, and Later lets launch go on to
                // the title screen.
                Assert.Contains("\"A new version is available.\"", game.Screen);
                Assert.Contains("btnLater", game.Screen);
                game.Do("tap UpdatePopup.LaterClickEvent");
                Assert.DoesNotContain("UpdatePopup", game.Screen);
                Assert.Contains("TitleScreen", game.Screen);
            }
            finally
            {
                Server.UpdateRequired = null;
            }
        }

        [Fact]
        public void SupportShowsTheFaqAndSendsAMessage()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            game.Do("tap SettingsScreen.SupportClickEvent");
            Assert.Contains("\"Contact us\"", game.Screen);
            Assert.Contains("\"How do I get energy?\"", game.Screen);

            // The third FAQ question only shows an answer and has no send form; the first one
            // opens the message form.
            game.Do("tap DisplayFAQQuestion#3.SupportSubScreenClickEvent");
            Assert.Contains("\"Open the chest and the daily calendar, or visit the bank.\"", game.Screen);
            Assert.DoesNotContain("btnSend", game.Screen);
            game.Do("tap SupportSubScreen.CloseClickEvent");

            game.Do("tap DisplayFAQQuestion#1.SupportSubScreenClickEvent");
            Assert.Contains("btnSend", game.Screen);
            game.Do("set SupportSubScreen.inputFieldMessage Hello, chapter 2 does not start.");
            game.Do("tap SupportSubScreen.SendClickEvent");
            Assert.Contains("\"Thank you, your message was sent.\"", game.Screen);
            game.Do("tap PopupScreen.OkayClickEvent");

            // Sending again straight after a success asks for a message, so the field must have
            // been emptied once the first message went.
            game.Do("tap SupportSubScreen.SendClickEvent");
            Assert.Contains("\"Please type your message.\"", game.Screen);
        }
    }
}
