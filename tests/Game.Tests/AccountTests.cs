/*
 * Tests that drive the game through its account screens. Each test gets a guest from GameDriver
 * and sends text commands: "tap Screen.Handler" taps a handler, "set Screen.field value" fills a
 * field, and "key" presses a key. It then asserts on substrings of game.Screen, a string
 * describing what is shown. SignUp() registers the guest with a fresh e-mail and returns that
 * e-mail. Several tests use two drivers and expect one to see accounts the other created.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AccountTests
    {
        // A new guest on the My account screen, opened from the settings.
        static GameDriver MyAccount()
        {
            // Every helper caller starts on the chapter list, because the settings button is
            // tapped there before My account.
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            game.Do("tap SettingsScreen.MyAccountClickEvent");
            return game;
        }

        [Fact]
        public void MyAccountShowsTheGuestTheSignUpSection()
        {
            // This is the guest's baseline. SignUpWithEmail checks the reverse after registering:
            // the e-mail line and deleteAccountAllGames appear, and mergeAccountSection goes away.
            var game = MyAccount();
            Assert.Contains("textMyInformation: \"Avatar id: <b>1", game.Screen);
            Assert.Contains("Version <b>1.0.0</b>", game.Screen);
            Assert.Contains("mergeAccountSection", game.Screen);
            Assert.DoesNotContain("E-mail", game.Screen);
            Assert.DoesNotContain("deleteAccountAllGames", game.Screen);
        }

        [Fact]
        public void UserNameIsFreeFirstThenCostsTheServersPrice()
        {
            var game = MyAccount();
            Assert.Contains("textChangeNameInformation: \"Choose your name for free.\"", game.Screen);
            // Three renames in a row. Going by the asserts below, Anna is free and Bella costs 2
            // premium energy, which brings the count to 0. Carla then fails with the
            // not-enough-energy popup, so the saved name stays Bella.
            foreach (string name in new[] { "Anna", "Bella", "Carla" })
            {
                game.Do("set MyAccountScreen.inputFieldUserName " + name);
                game.Do("tap MyAccountScreen.UpdateUserName inputFieldUserName");
            }
            Assert.Contains("You do not have enough energy", game.Screen);
            game.Do("tap PopupScreen.OkayClickEvent");
            // The energy counters are read after the menu button, as SignUpWithEmail also does.
            game.Do("tap MyAccountScreen.MenuButtonClickEvent");
            Assert.Contains("txtEnergyPremium: \"0\"", game.Screen);
            game.Do("tap MyAccountScreen.CloseClickEvent");
            // Reopening the screens shows that the name that stuck is the last paid one, not the
            // failed third.
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            Assert.Contains("My account <i>(Bella)</i>", game.Screen);
            game.Do("tap SettingsScreen.MyAccountClickEvent");
            Assert.Contains("inputFieldUserName: [Bella]", game.Screen);
            // After the free change is used, the screen shows the paid price instead of the free
            // text.
            Assert.Contains("textChangeNameInformation: \"Changing your name costs 2 energy.\"", game.Screen);
        }

        [Fact]
        public void EmptyUserNameSendsNothingAndLeavesNoLoadingPanel()
        {
            var game = MyAccount();
            // Nothing follows the field name, so the name sent is empty.
            game.Do("set MyAccountScreen.inputFieldUserName ");
            game.Do("tap MyAccountScreen.UpdateUserName inputFieldUserName");
            // Neither a loading panel nor a popup may be left behind, so the empty name must be
            // turned away before anything is shown.
            Assert.DoesNotContain("LoadingPanel", game.Screen);
            Assert.DoesNotContain("PopupScreen", game.Screen);
        }

        [Fact]
        public void SignUpWithEmail()
        {
            var game = MyAccount();
            // Tapping sign up with both fields still blank must give the prompt popup, which is
            // dismissed before the real sign-up.
            game.Do("tap MyAccountScreen.DontHaveWelsanoClickEvent");
            game.Do("tap SignupWelsanoAccount.SignUpWithWelsanoAccountClickEvent");
            Assert.Contains("Please type your e-mail and password.", game.Screen);
            game.Do("tap PopupScreen.OkayClickEvent");

            string email = game.SignUp();
            Assert.Contains("E-mail: <b>" + email + "</b>", game.Screen);
            Assert.Contains("deleteAccountAllGames", game.Screen);
            Assert.DoesNotContain("mergeAccountSection", game.Screen);
            game.Do("tap MyAccountScreen.MenuButtonClickEvent");
            // After registering, the energy counter reads full at 10/10.
            Assert.Contains("txtEnergy: \"10/10\"", game.Screen);

            // This is a second guest on its own driver. Its sign-up with the first account's
            // e-mail must be refused, so both drivers have to reach the same account data.
            var other = MyAccount();
            other.Do("tap MyAccountScreen.DontHaveWelsanoClickEvent");
            other.Do("set SignupWelsanoAccount.inputEmailAddress " + email);
            other.Do("set SignupWelsanoAccount.inputPassword other");
            other.Do("tap SignupWelsanoAccount.SignUpWithWelsanoAccountClickEvent");
            Assert.Contains("This e-mail is already used by another account.", other.Screen);
        }

        [Fact]
        public void SignUpWithFacebook()
        {
            var game = MyAccount();
            game.Do("tap MyAccountScreen.DontHaveWelsanoClickEvent");
            string user = Facebook.Unity.FB.userFile;
            Facebook.Unity.FB.userFile = user + ".missing"; // the user cancels the Facebook login, then tries again
            game.Do("tap SignupWelsanoAccount.SignUpWithFacebookClickEvent");
            Facebook.Unity.FB.userFile = user;
            // The retry goes through Player.Commands.Run directly, with the user file restored, so
            // this login can succeed.
            Player.Commands.Run("tap SignupWelsanoAccount.SignUpWithFacebookClickEvent");
            // After one cancelled and one successful attempt, exactly one handler may be
            // subscribed to the profile event. A leftover handler from the cancelled try would
            // handle the profile twice.
            Assert.Single(ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded.GetInvocationList());
            // The game runs on before the registration popup is checked.
            game.Run(2);
            Assert.Contains("Your account is registered.", game.Screen);
            Assert.Contains("\"Season 1\"", game.Screen);
            game.Do("tap PopupScreen.OkayClickEvent");
            // Escape on the chapter list asks to sign out. Answering No keeps the Facebook account
            // signed in, whose e-mail is then checked on My account.
            game.Do("key Escape");
            Assert.Contains("Do you want to sign out?", game.Screen);
            game.Do("tap PopupScreen.NoClickEvent");
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            game.Do("tap SettingsScreen.MyAccountClickEvent");
            Assert.Contains("E-mail: <b>fb.reader@example.com</b>", game.Screen);
        }

        [Fact]
        public void AlreadyHaveAnAccountSignsInWithEmailOrFacebook()
        {
            // A throwaway driver creates the account. Signing in with "secret" below only works if
            // SignUp registers with that password.
            string email = MyAccount().SignUp();

            var game = MyAccount();
            game.Do("tap MyAccountScreen.AlreadyWelsanoAccountClickEvent");
            game.Do("set AlreadyHaveWelsanoAccount.inputEmailAddress " + email);
            game.Do("set AlreadyHaveWelsanoAccount.inputPassword secret");
            game.Do("tap AlreadyHaveWelsanoAccount.SignInWithWelsanoAccountClickEvent");
            Assert.Contains("You are signed in.", game.Screen);
            Assert.Contains("E-mail: <b>" + email + "</b>", game.Screen);

            var fb = MyAccount();
            fb.Do("tap MyAccountScreen.AlreadyWelsanoAccountClickEvent");
            // A Facebook login from the sign-in screen closes that screen and lands on the chapter
            // list with its seasons.
            fb.Do("tap AlreadyHaveWelsanoAccount.LoginWithFacebookClickEvent");
            Assert.DoesNotContain("AlreadyHaveWelsanoAccount", fb.Screen);
            Assert.Contains("\"Season 1\"", fb.Screen);
        }

        [Fact]
        public void DeleteAccountAfterTheWarningGoesBackToTheTitle()
        {
            // The first pass runs as a guest and ticks deleteAccountThisGame. The second signs up
            // first, because deleteAccountAllGames is only shown to a registered user.
            foreach (bool allGames in new[] { false, true })
            {
                var game = MyAccount();
                if (allGames) game.SignUp();
                game.Do("tap MyAccountScreen.DeleteAccountClickEvent");
                // The first tap, made before any option is ticked, must not show the warning
                // popup.
                Assert.DoesNotContain("PopupScreen", game.Screen);
                game.Do("set MyAccountScreen.deleteAccount" + (allGames ? "AllGames" : "ThisGame") + " on");
                game.Do("tap MyAccountScreen.DeleteAccountClickEvent");
                Assert.Contains("Your account and progress will be deleted.", game.Screen);
                game.Do("tap PopupScreen.OkayClickEvent");
                Assert.Contains("TitleScreen", game.Screen);
                Assert.DoesNotContain("MyAccountScreen", game.Screen);

                // The next player finds the languages and the FAQ again.
                game.Do("tap TitleScreen.LanguageClickEvent");
                Assert.Contains("\"Français\"", game.Screen);
                game.Do("tap LanguageScreen.CancelClickEvent");
                game.Do("tap TitleScreen.PlayClickEvent");
                game.Do("tap ChapterScreen.SettingsButtonClickEvent");
                game.Do("tap SettingsScreen.SupportClickEvent");
                Assert.Contains("\"How do I get energy?\"", game.Screen);
            }
        }

        [Fact]
        public void EscapeOnTheChapterListAsksThenSignsOut()
        {
            var game = GameDriver.Guest();
            game.Do("key Escape");
            Assert.Contains("Do you want to sign out?", game.Screen);
            game.Do("tap PopupScreen.OkayClickEvent");
            // The game runs on so the sign-out can finish before the title screen is checked.
            game.Run(4f);
            Assert.Contains("TitleScreen", game.Screen);
            // The title screen is still shown after Start, so the signed-out session is not picked
            // up again.
            game.Start();
            Assert.Contains("TitleScreen", game.Screen);
        }

        [Fact]
        public void InfoBoxGrowsOnceForARegisteredUser()
        {
            var game = MyAccount();
            game.SignUp();
            // The box is the parent RectTransform of the info text, and its height is measured
            // once the registered user's info is shown.
            var box = MyAccountScreen.instance.textMyInformation.transform.parent.GetComponent<RectTransform>();
            float height = box.sizeDelta.y;
            game.Do("tap MyAccountScreen.CloseClickEvent");
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            game.Do("tap SettingsScreen.MyAccountClickEvent");
            // The height must be the same after the screen is closed and reopened. Growing the box
            // again on each opening would fail this.
            Assert.Equal(height, box.sizeDelta.y);
        }
    }
}
