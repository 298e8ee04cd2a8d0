/*
 * Checks where launch lands: with no session the title screen shows, and Play enters as a guest on
 * the chapter list. A guest session saved that way survives both a server restart and a client
 * restart, landing straight on the chapter list.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewUserLandsOnTitleAndPlaysAsGuest()
        {
            var game = new GameDriver();
            // On failure, the whole log is attached as the assertion message.
            Assert.True(game.Screen.Contains("TitleScreen"), string.Join("\n", game.Log));
            Assert.DoesNotContain("ChapterScreen", game.Screen);

            game.Do("tap TitleScreen.PlayClickEvent");
            Assert.DoesNotContain("TitleScreen", game.Screen);
            Assert.Contains("\"Season 1\"", game.Screen);
            Assert.Contains("\"Chapter 1\"", game.Screen);
        }

        [Fact]
        public void SavedSessionLandsOnChapterList()
        {
            var game = new GameDriver();
            game.Do("tap TitleScreen.PlayClickEvent");
            game.RestartServer();
            game.Start();
            Assert.DoesNotContain("TitleScreen", game.Screen);
            Assert.Contains("\"Season 1\"", game.Screen);
        }
    }
}
