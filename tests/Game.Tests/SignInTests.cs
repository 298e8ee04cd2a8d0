/*
 * Tests sign-in from the title screen with e-mail, with Facebook and through password recovery,
 * and logging out from Settings. The e-mail tests first create the account by running a second
 * guest driver through the account screens. A fresh driver must then see the same server accounts,
 * so the sign-in can find it.
 */
using Xunit;

namespace Game.Tests
{
    public class SignInTests
    {
        // An account made on another device, as a guest signs up through the game's own account screens.
        static void SignUp(string email, string password)
        {
            var other = GameDriver.Guest();
            other.Do("tap ChapterScreen.SettingsButtonClickEvent");
            other.Do("tap SettingsScreen.MyAccountClickEvent");
            other.SignUp(email, password);
            // The account screen showing the e-mail in bold confirms the sign-up finished before
            // the real test goes on.
            Assert.Contains("E-mail: <b>" + email + "</b>", other.Screen);
        }

        [Fact]
        public void SignInWithEmailFromTitle()
        {
            SignUp("reader@example.com", "secret1");
            var game = new GameDriver();
            game.Do("tap TitleScreen.ConnectClickEvent");

            // With both fields empty the game asks for them instead of contacting the server.
            game.Do("tap LoginScreen.SignInWithWelsanoAccountClickEvent");
            Assert.Contains("\"Please type your e-mail and password.\"", game.Screen);
            game.Do("tap PopupScreen.OkayClickEvent");

            game.Do("set LoginScreen.inputEmailAddress reader@example.com");
            // A three-letter password is turned away as too short before any request is made.
            game.Do("set LoginScreen.inputPassword abc");
            game.Do("tap LoginScreen.SignInWithWelsanoAccountClickEvent");
            Assert.Contains("\"The password is too short.\"", game.Screen);
            game.Do("tap PopupScreen.OkayClickEvent");

            game.Do("set LoginScreen.inputPassword wrong-one");
            game.Do("tap LoginScreen.SignInWithWelsanoAccountClickEvent");
            // A wrong password shows an error, and the loading panel must be gone so the player
            // can try again.
            Assert.Contains("\"Wrong password.\"", game.Screen);
            Assert.DoesNotContain("LoadingPanel", game.Screen);
            game.Do("tap PopupScreen.OkayClickEvent");

            game.Do("set LoginScreen.inputPassword secret1");
            game.Do("tap LoginScreen.SignInWithWelsanoAccountClickEvent");
            // The right password signs in and goes straight to the chapter list.
            Assert.Contains("\"You are signed in.\"", game.Screen);
            Assert.Contains("\"Season 1\"", game.Screen);
            Assert.DoesNotContain("TitleScreen", game.Screen);
        }

        [Fact]
        public void SignInWithFacebookFromTitle()
        {
            var game = new GameDriver();
            game.Do("tap TitleScreen.ConnectClickEvent");
            game.Do("tap LoginScreen.LoginWithFacebookClickEvent");
            Assert.Contains("\"You are signed in.\"", game.Screen);
            Assert.Contains("\"Season 1\"", game.Screen);
            Assert.DoesNotContain("TitleScreen", game.Screen);

            // Logging out after a restart signs out of Facebook too.
            game.Start();
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            game.Do("tap SettingsScreen.LogoutClickEvent");
            Assert.False(Facebook.Unity.FB.IsLoggedIn);
        }

        [Fact]
        public void RecoverPassword()
        {
            SignUp("forgetful@example.com", "secret2");
            var game = new GameDriver();
            game.Do("tap TitleScreen.ConnectClickEvent");
            game.Do("tap LoginScreen.RecoverAPasswordClickEvent");

            game.Do("set RecoverPasswordScreen.inputFieldEmail nobody@example.com");
            game.Do("tap RecoverPasswordScreen.RecoverPasswordClickEvent");
            // An unknown e-mail gives an error; the signed-up one gets a confirmation naming that
            // address.
            Assert.Contains("\"No account uses this e-mail.\"", game.Screen);
            game.Do("tap PopupScreen.OkayClickEvent");

            game.Do("set RecoverPasswordScreen.inputFieldEmail forgetful@example.com");
            game.Do("tap RecoverPasswordScreen.RecoverPasswordClickEvent");
            Assert.Contains("\"A link to choose a new password was sent to forgetful@example.com.\"", game.Screen);
        }

        [Fact]
        public void LogOutFromSettings()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.SettingsButtonClickEvent");
            game.Do("tap SettingsScreen.LogoutClickEvent");
            // Four seconds gives the switch back to the title screen time to finish.
            game.Run(4f);
            Assert.Contains("TitleScreen", game.Screen);
            Assert.DoesNotContain("ChapterScreen", game.Screen);

            // After a restart the title screen still shows, so logout also removed the saved
            // session.
            game.Start();
            Assert.Contains("TitleScreen", game.Screen);
        }
    }
}
