/*
 * Checks the dress-up shop by driving the game with tap commands. Each test starts a new guest and
 * opens the shop from the chapter list's menu on the Tops category. It then buys, saves or closes,
 * and asserts on the rendered screen text. The purchase test also reads the avatar that gameplay
 * loaded, through reflection on a private field. It serializes that avatar to JSON so texture
 * names can be matched as plain text.
 */
using System.Reflection;
using Newtonsoft.Json;
using Xunit;

namespace Game.Tests
{
    // The dress-up shop (data/dressup.json): a new avatar wears the body 101 and the free shirt 201, and has
    // 2 premium energy; Tops (category #2) also sells a dress for 2, Hats (#3) a cap for 1.
    public class DressUpTests
    {
        /// <summary>
        /// Every test starts here: a fresh guest goes through menu and dress-up to Tops, where item
        /// #2 is the dress priced 2.
        /// </summary>
        static GameDriver OpenFromMenu()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.MenuButtonClickEvent");
            game.Do("tap MenuScreen.DressUpClickEvent");
            game.Do("tap DressUpCategory#2.ClickEvent");
            return game;
        }

        // What GamePlayScreen.LoadCurrentDressing loaded for the avatar on screen.
        static string Dressing()
        {
            // dressUpCurrent is private, so it is read by reflection; if the field is renamed,
            // GetField returns null and the next line throws.
            var field = typeof(GamePlayScreen).GetField("dressUpCurrent", BindingFlags.Instance | BindingFlags.NonPublic);
            return JsonConvert.SerializeObject(field.GetValue(GamePlayScreen.instance));
        }

        [Fact]
        public void BoughtAndWornItemIsSavedAndShownInGameplay()
        {
            var game = OpenFromMenu();
            // Before buying, the dress lists a price of 2, equal to the new user's whole premium
            // energy.
            Assert.Contains("txtPrice: \"2\"", game.Screen);

            // The first tap buys, so the price label disappears; the second tap on the same item
            // wears it before Save.
            game.Do("tap DressUpItem#2.ClickEvent");
            Assert.DoesNotContain("txtPrice", game.Screen);
            game.Do("tap DressUpItem#2.ClickEvent");
            game.Do("tap DressUpScreen.SaveClickEvent");
            Assert.Contains("Your avatar is dressed.", game.Screen);

            game.Do("tap PopupScreen.OkayClickEvent");
            game.Do("tap DressUpScreen.CloseClickEvent");
            game.Do("tap ChapterScreen.PlayButtonClickEvent");
            Assert.Contains("GamePlayScreen", game.Screen);
            // The loaded dressing must hold the dress and no longer the shirt, so the saved top
            // replaced the free one.
            Assert.Contains("top_dress.png", Dressing());
            Assert.DoesNotContain("top_shirt.png", Dressing());
        }

        [Fact]
        public void BuyingWithoutEnoughEnergyShowsTheError()
        {
            var game = OpenFromMenu();
            // Buying the dress spends both premium units, so the cap priced 1 on Hats can no
            // longer be afforded.
            game.Do("tap DressUpItem#2.ClickEvent");
            game.Do("tap DressUpCategory#3.ClickEvent");
            game.Do("tap DressUpItem.ClickEvent");

            Assert.Contains("You do not have enough energy to buy this item.", game.Screen);
            // The cap keeps its price label, showing the refused purchase left it unowned.
            Assert.Contains("txtPrice: \"1\"", game.Screen);
        }

        [Fact]
        public void CloseGoesBackToChapterListOrGameplay()
        {
            // Close returns to whichever screen opened the shop: the chapter list first, gameplay
            // in the second half.
            var game = OpenFromMenu();
            game.Do("tap DressUpScreen.CloseClickEvent");
            Assert.DoesNotContain("DressUpScreen", game.Screen);
            Assert.Contains("ChapterScreen", game.Screen);

            game.Do("tap ChapterScreen.PlayButtonClickEvent");
            game.Do("tap GamePlayScreen.DressUpClickEvent");
            Assert.Contains("DressUpScreen", game.Screen);
            game.Do("tap DressUpScreen.CloseClickEvent");
            Assert.DoesNotContain("DressUpScreen", game.Screen);
            Assert.DoesNotContain("ChapterScreen", game.Screen);
            Assert.Contains("GamePlayScreen", game.Screen);
            // Closing from gameplay must also leave the static GamePlayScreen.isOpenChildObject
            // false.
            Assert.False(GamePlayScreen.isOpenChildObject);
        }
    }
}
