/*
 * Plays chapters through tap commands and checks what each step renders. The checks cover the
 * screen dump and scene singletons for weather, camera filters, characters, audio and vibration;
 * some are read from private fields by reflection. Step and PlayedChapter1 set the shared pacing:
 * each tap gets the driver's two seconds plus four more. A finished chapter 1 leaves a guest with
 * no energy on the end-of-chapter screen. Other tests cover the chapter list, options, a failing
 * server call with its retry popup, the phone screen and the chapter parser, which is fed JSON
 * payloads directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Api;
using Assets.Scripts.GamePlay;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Gameplay (data/chapters.json): chapter 1 walks every kind of step in 12 answers, which is all the energy a new
    // user has (2 premium, 10 daily); chapter 2 follows it, chapter 3 (season 2) follows chapter 2.
    public class GameplayTests
    {
        // The taps that answer chapter 1's twelve steps: tap on, the second answer, the input, the phone's first answer.
        static readonly string[] Chapter1 = { "GamePlayScreen.OnPointerClick", "GamePlayScreen.OnPointerClick", "GamePlayScreen.OnPointerClick",
            "GamePlayScreen.OnPointerClick", "GamePlayScreen.OnAnswerButton 1", "GamePlayScreen.OnInputDataOK", "GamePlayScreen.OnPointerClick",
            "GamePlayPhoneSMS.OnAnswerButton 0", "GamePlayScreen.OnPointerClick", "GamePlayScreen.OnPointerClick", "GamePlayScreen.OnPointerClick",
            "GamePlayScreen.OnPointerClick" };

        // A tap, then the time the next step takes to come in (old bubbles out, scene, new bubbles in, text typed).
        static string Step(GameDriver game, string tap)
        {
            // Do already lets two seconds pass, and the extra four make six per step; every
            // assertion made right after a Step relies on that total.
            game.Do("tap " + tap);
            game.Run(4);
            return game.Screen;
        }

        /// <summary>
        /// Enters gameplay from the list and answers all twelve steps, ending on the end-of-chapter
        /// screen with all energy spent.
        /// </summary>
        static GameDriver PlayedChapter1()
        {
            var game = GameDriver.Guest();
            Step(game, "ChapterScreen.PlayButtonClickEvent");
            foreach (var tap in Chapter1) Step(game, tap);
            return game;
        }

        /// <summary>
        /// Reads a field of any visibility by name; a missing name makes GetField return null and
        /// GetValue throw, and a wrong T fails the cast.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        }

        static bool Weather(string kind)
        {
            // Each weather kind is a GameObject named kind plus Parent, so Weather("rain") reads
            // rainParent's own active flag.
            return Field<GameObject>(GameSceneWeather.instance, kind + "Parent").activeSelf;
        }

        // Each chapter on the list as season/title, with L locked, C completed (check mark), R restartable.
        static string List()
        {
            // Each DisplayChapter becomes one token such as "Season 1/1CR": the season's group
            // name, a slash and the title, then L, C and R in that fixed order. Tokens are joined
            // by single spaces in hierarchy order.
            return string.Join(" ", ChapterScreen.instance.GetComponentsInChildren<DisplayChapter>().Select(d =>
                d.GetComponentInParent<DisplaySeason>().txtGroupName.text + "/" + d.txtChapterTitle.text + (d.imgLock.activeSelf ? "L" : "")
                + (Field<GameObject>(d, "checkMark").activeSelf ? "C" : "") + (d.btnReload.gameObject.activeSelf ? "R" : "")));
        }

        [Fact]
        public void ChapterListShowsSeasonsProgressAndCurrentChapter()
        {
            var game = GameDriver.Guest();
            // A new guest has only chapter 1 unlocked, with chapter 1's title in the top panel and
            // the promote banner on the list.
            Assert.Equal("Season 1/1 Season 1/2L Season 2/3L", List());
            Assert.Contains("txtChapterDesc2TopPanel: \"The rain\"", game.Screen);
            Assert.Contains("btnPlay: <button>", game.Screen);
            Assert.Contains("PromoteGame: PromoteGame\n    txtButtonName: \"Discover\"", game.Screen);

            game = PlayedChapter1();
            var screen = Step(game, "EndOfChapter.ChaptersClickEvent");
            // After chapter 1 it is checked and reloadable, chapter 2 unlocks, chapter 3 in season
            // 2 stays locked, and the top panel moves to chapter 2.
            Assert.Equal("Season 1/1CR Season 1/2 Season 2/3L", List());
            Assert.Contains("txtChapterDesc1TopPanel: \"Chapter 2\"\n  txtChapterDesc2TopPanel: \"The cafe\"", screen);
        }

        [Fact]
        public void PlayingTheCurrentChapterShowsEachStep()
        {
            var game = GameDriver.Guest();
            // Entering the chapter shows its first step: a narrative with rain and neither camera
            // filter on.
            var screen = Step(game, "ChapterScreen.PlayButtonClickEvent");
            Assert.DoesNotContain("ChapterScreen", screen);
            Assert.Contains("slideInTopPanelText: \"1, The rain\"", screen);
            Assert.Contains("textNarrative: \"It starts to rain over the park.\"\n", screen);
            Assert.True(Weather("rain"));
            Assert.False(GameSceneView.instance.cameraGrayscale.enabled || GameSceneView.instance.cameraSepiaTone.enabled);

            var gameplay = GamePlayScreen.instance;
            screen = Step(game, Chapter1[0]);
            Assert.Contains("textNPCMiddle: \"Oh, you are here too!\"", screen);
            Assert.Contains("textNPCHeader: \"Anna\"", screen);
            Assert.DoesNotContain("textNarrative", screen);
            // Anna's header takes the female color; Ben's call later takes the male one, so the
            // color follows the speaker.
            Assert.Equal(Config.GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR, gameplay.imageNPCHeaderBackground.color);
            Assert.True(GameSceneView.instance.imgCharacter[0].activeSelf && GameSceneView.instance.imgCharacter[1].activeSelf);

            screen = Step(game, Chapter1[1]);
            Assert.Contains("mePanelText: \"Hi Anna!\"", screen);
            Assert.Contains("mePanelHeaderText: \"Alex\"", screen);
            screen = Step(game, Chapter1[2]);
            // Thoughts replace the spoken panel: the thought text shows while mePanelText is gone.
            Assert.Contains("mePanelThoughtsText: \"She looks tired.\"", screen);
            Assert.DoesNotContain("mePanelText", screen);

            screen = Step(game, Chapter1[3]);
            Assert.Contains("answerObjText2: \"Say nothing.\"", screen);
            // A tap on the background while answers are offered must change nothing; the whole
            // screen dump is compared with the previous one, and no chapter step is used.
            Assert.Equal(screen, Step(game, "GamePlayScreen.OnPointerClick"));
            screen = Step(game, Chapter1[4]);
            Assert.Contains("textAskDialogInputPlaceholder: \"Type your name\"", screen);
            Assert.DoesNotContain("answerObjText", screen);
            // The private prevState, left by the question step, still holds the answer values 1, 2
            // and 3.
            Assert.Equal(new[] { 1, 2, 3 }, Field<GamePlayScreenState>(gameplay, "prevState").answerTextsValue);

            // The input field is filled before OnInputDataOK answers the input step.
            game.Do("set GamePlayScreen.textAskDialogInputField Sam");
            screen = Step(game, Chapter1[5]);
            Assert.Contains("text: \"Where are you?\"\n    headerText: \"Ben\"", screen);
            screen = Step(game, Chapter1[6]);
            Assert.Contains("objAnswersText1: \"Not telling you.\"", screen);

            // Answering on the phone brings a flashback: snow replaces rain, sepia turns on, and
            // an event image, thunder sound and vibration all come with this one step.
            screen = Step(game, Chapter1[7]);
            Assert.Contains("textNarrative: \"You remember a winter in this cafe.\"", screen);
            Assert.DoesNotContain("objAnswersText", screen);
            Assert.True(Weather("snow") && !Weather("rain"));
            Assert.True(GameSceneView.instance.cameraSepiaTone.enabled);
            Assert.True(gameplay.eventImageHolder.activeSelf);
            Assert.Contains(AudioManager.SharedInstance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name.EndsWith("thunder.wav"));
            Assert.Contains("Vibrate: pattern 0,200,25,100,25, repeat -1", game.Log);

            screen = Step(game, Chapter1[8]);
            // The next step is a call from Ben: the call view is active and the header turns to
            // the male color.
            Assert.True(GamePlayPhoneCall.instance.gameObject.activeSelf);
            Assert.Contains("textNPCMiddle: \"I am coming to get you.\"", screen);
            Assert.Equal(Config.GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR, gameplay.imageNPCHeaderBackground.color);

            screen = Step(game, Chapter1[9]);
            // When the call ends, the phone's message list shows three texts, including the
            // earlier ones.
            Assert.False(GamePlayPhoneCall.instance.gameObject.activeSelf);
            Assert.Contains("text: \"Where are you?\"", screen);
            Assert.Contains("text: \"At the park.\"", screen);
            Assert.Contains("text: \"I am outside.\"", screen);

            screen = Step(game, Chapter1[10]);
            Assert.Contains("textNarrative: \"Ben takes you home.\"", screen);
            // The step before the chapter's end sets fire weather together with the blurred
            // background.
            Assert.True(Weather("fire") && GameSceneView.instance.imgBackgroundBlurred.activeSelf);
        }

        [Fact]
        public void ChapterTappedOnTheListIsPlayed()
        {
            // The culture is swapped and restored in finally; tests run one at a time in one
            // process, so a leaked culture would reach later tests.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR"); // a device whose decimal separator is a comma
            try
            {
                var game = GameDriver.Guest();
                // The list's own play button for chapter 1 must start the chapter the same way the
                // top panel's button does.
                var screen = Step(game, "DisplayChapter#1.PlayButtonClickEvent");
                Assert.DoesNotContain("ChapterScreen", screen);
                Assert.Contains("textNarrative: \"It starts to rain over the park.\"", screen);
                // handMe is private on TapAnimation; its RectTransform is read to follow the
                // hand's animated position.
                var hand = Field<Image>(TapAnimation.instance, "handMe").GetComponent<RectTransform>();
                Assert.True(hand.gameObject.activeSelf);
                game.Do("tap GamePlayScreen.OnPointerClick");
                // The later waits of 0.5 and 3.5 seconds add up to the four that Step would wait,
                // so the next step is checked at the usual time.
                float handY = hand.anchoredPosition.y;
                game.Run(0.5f);
                Assert.Equal(handY, hand.anchoredPosition.y); // the hidden tap helper stops moving
                game.Run(3.5f);
                Assert.Contains("textNPCMiddle: \"Oh, you are here too!\"", game.Screen);
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void EndOfChapterGoesOnWithTheNextChapter()
        {
            var game = PlayedChapter1();
            // At the chapter's end the panel offers the next chapter and the narrative is gone.
            Assert.Contains("EndOfChapter: EndOfChapter\n  btnNextChapter: <button>", game.Screen);
            Assert.DoesNotContain("textNarrative", game.Screen);

            var screen = Step(game, "EndOfChapter.NextChapterClickEvent");
            Assert.DoesNotContain("EndOfChapter", screen);
            Assert.Contains("slideInTopPanelText: \"2, The cafe\"", screen);
            Assert.Contains("textNarrative: \"The next morning.\"", screen);
        }

        [Fact]
        public void LockedChapterSaysSoAndCompletedOneRestartsOnceConfirmed()
        {
            var game = PlayedChapter1();
            Step(game, "EndOfChapter.ChaptersClickEvent");
            // Chapter 3 is still locked, so tapping it opens a popup titled Locked; Okay closes it
            // before the reload.
            Assert.Contains("txtTitle: \"Locked\"", Step(game, "DisplayChapter#3.LockedChapterClickEvent"));
            Step(game, "PopupScreen.OkayClickEvent");

            // Reload asks first and stays on the list; only Okay restarts chapter 1 from its first
            // step.
            var screen = Step(game, "DisplayChapter#1.ReloadClickEvent");
            Assert.Contains("txtMessage: \"Play this chapter again from the start?\"", screen);
            Assert.Contains("ChapterScreen", screen);
            screen = Step(game, "PopupScreen.OkayClickEvent");
            Assert.DoesNotContain("ChapterScreen", screen);
            Assert.Contains("slideInTopPanelText: \"1, The rain\"", screen);
            Assert.Contains("textNarrative: \"It starts to rain over the park.\"", screen);
        }

        [Fact]
        public void OutOfEnergyInAChapterOffersTheBank()
        {
            var game = PlayedChapter1();
            Step(game, "EndOfChapter.NextChapterClickEvent");
            // All twelve energy units went into chapter 1, so the first tap in chapter 2 is
            // refused; the popup shows while the narrative stays on the first step.
            var screen = Step(game, "GamePlayScreen.OnPointerClick");
            Assert.Contains("txtMessage: \"You have no energy left.\"", screen);
            Assert.Contains("textNarrative: \"The next morning.\"", screen);

            // Okay on the no-energy popup leaves gameplay for the purchase screen.
            screen = Step(game, "PopupScreen.OkayClickEvent");
            Assert.Contains("InAppPurchaseScreen", screen);
            Assert.DoesNotContain("GamePlayScreen", screen);
        }

        [Fact]
        public void GameOptionsSwitchSoundsAndLeave()
        {
            var game = GameDriver.Guest();
            Step(game, "ChapterScreen.PlayButtonClickEvent");
            var screen = Step(game, "GamePlayScreen.GamesOptionsClickEvent");
            Assert.Contains("musicToggle: (on)", screen);
            Assert.Contains("backgroundEffectToggle: (on)", screen);
            // Both toggles turn music and effects off in AudioManager, and no AudioSource on it
            // may still be playing.
            game.Do("tap GameOptionsScreen.EnableMusicClickEvent");
            game.Do("tap GameOptionsScreen.EnableBackgroundClickEvent");
            Assert.False(AudioManager.SharedInstance.IsMusicEnabled() || AudioManager.SharedInstance.IsSfxEnabled());
            Assert.DoesNotContain(AudioManager.SharedInstance.GetComponents<AudioSource>(), a => a.isPlaying);

            // Escape closes the topmost screen first: options, then gameplay back to the chapter
            // list.
            game.Do("key Escape");
            Assert.DoesNotContain("GameOptionsScreen", game.Screen);
            Assert.Contains("GamePlayScreen", game.Screen);
            game.Do("key Escape");
            Assert.DoesNotContain("GamePlayScreen", game.Screen);
            Assert.Contains("ChapterScreen", game.Screen);

            Step(game, "ChapterScreen.PlayButtonClickEvent");
            screen = Step(game, "GamePlayScreen.GamesOptionsClickEvent");
            // Re-entering gameplay shows both toggles still off, so the choice outlasts leaving
            // gameplay; Exit then goes to the title.
            Assert.Contains("musicToggle: (off)", screen);
            Assert.Contains("backgroundEffectToggle: (off)", screen);
            screen = Step(game, "GameOptionsScreen.ExitTheGameClickEvent");
            Assert.Contains("TitleScreen", screen);
            Assert.DoesNotContain("GamePlayScreen", screen);
        }

        // The server stand-in answers HTTP 500 to an answer number past int; the callback never sees a failed answer.
        [Fact]
        public void FailedCallIsRetriedThenReportedThenOfferedAgain()
        {
            var game = GameDriver.Guest();
            int calls = 0;
            // 99999999999 is larger than int's maximum of 2147483647.
            string uri = Config.GetConfigGameApiURL().TrimEnd('/') + "/chapters/answer/99999999999";
            // Only error reports whose first line names exactly this URL are counted, so other
            // failures are ignored.
            Func<int> reports = () => game.Server.Reports.Count(r => r.StartsWith("reports/error URL: " + uri + "\n"));
            // The call goes straight through ClientServerManager with the guest's auth headers;
            // the callback only counts, and the asserts expect it never runs.
            ClientServerManager.SendServerCall<string>(new CSRequestHelper
                { Uri = uri, Method = "PUT", Headers = GameManager.instance.getGameData().buildAuthDict() }, r => calls++);
            game.Run(1.5f);
            // No report at 1.5 s but exactly one by 3.5 s, together with the retry popup, so the
            // report follows the automatic retries.
            Assert.Equal(0, reports());
            game.Run(2f);
            Assert.Equal(0, calls);
            Assert.Equal(1, reports());
            Assert.Contains("txtMessage: \"The connection failed. Try again?\"", game.Screen);

            // Okay sends the call again, which fails once more: the reports reach 2, the popup
            // returns, and the callback still is not called.
            game.Do("tap PopupScreen.OkayClickEvent");
            Assert.Equal(0, calls);
            Assert.Equal(2, reports());
            Assert.Contains("txtMessage: \"The connection failed. Try again?\"", game.Screen);
        }

        /// <summary>
        /// Wraps a payload as {"payload": ...} so it deserializes as
        /// ChapterDataResponse.RootObject, then returns the state that GameV3SceneParser fills from
        /// it.
        /// </summary>
        static GamePlayScreenState Parse(string payload)
        {
            GamePlayScreenState state;
            new GameV3SceneParser().Parse(JsonUtility.FromJson<ChapterDataResponse.RootObject>("{\"payload\":" + payload + "}"), out state);
            return state;
        }

        [Fact]
        public void ParserMapsEachElementKind()
        {
            // The first payload has a narrative with two texts, a place, weather, three events and
            // two npcs.
            var s = Parse("{\"place\":{\"token\":\"park\"},\"plan\":{\"functions\":[{\"method\":\"weather\",\"parameters\":[\"rain\",\"fire\"]}],"
                + "\"events\":[{\"name\":\"image\",\"file\":\"pic.png\"},{\"name\":\"sound\",\"file\":\"s.wav\"},{\"name\":\"vibrate\",\"parameters\":[\"200\"]}],"
                + "\"elements\":[{\"type\":\"narrative\",\"speaker\":true,\"texts\":{\"a0\":{\"text\":\"Rain. \"},\"a1\":{\"text\":\"<b>Wind.</b>\"}}},"
                + "{\"type\":\"npc\",\"name\":\"Ben\",\"npc_id\":2,\"media\":{\"token\":\"ben\",\"image\":\"ben.png\"}},"
                + "{\"type\":\"npc\",\"name\":\"Anna\",\"npc_id\":1,\"media\":{\"token\":\"anna\",\"image\":\"anna.png\"},\"animation\":{\"name\":\"anna\"}}]}}");
            Assert.True(s.sceneHasNarrative);
            // Texts a0 and a1 are joined with the markup stripped: "Rain. " plus "<b>Wind.</b>"
            // gives "Rain. Wind.".
            Assert.Equal("Rain. Wind.", s.text);
            // The place token itself, not a URL, lands in sceneBackgroundUrl.
            Assert.Equal("park", s.sceneBackgroundUrl);
            Assert.True(s.weather.isWeatherRain && s.weather.isWeatherFire && !s.weather.isWeatherSnow);
            // The single vibrate parameter "200" comes out as the plan "0,200,25".
            Assert.Equal(new[] { "pic.png", "s.wav", "0,200,25" }, new[] { s.events_imageUrl, s.events_soundUrl, s.events_vibrationPlan });
            // Characters keep payload order, with Ben at 0 and Anna at 1; Anna's animation block
            // marks her animated, with her token as mediaUrl.
            Assert.Equal("ben", s.characters[0].mediaUrl);
            Assert.True(s.characters[1].isAnimation && s.characters[1].mediaUrl == "anna");

            // SMS mode with a speaking npc: the name fills both header and name, and a1's text,
            // gender, face, zoom and the plan's npc_id 2 carry over.
            s = Parse("{\"plan\":{\"modes\":[\"sms\"],\"npc_id\":2,\"elements\":[{\"type\":\"npc\",\"speaker\":true,\"name\":\"Ben\",\"gender\":\"male\","
                + "\"face\":\"voice\",\"zoom\":true,\"texts\":{\"a1\":{\"text\":\"Hi\"}}}]}}");
            Assert.True(s.sceneHasNPC && s.isSMSMode && !s.isCallMode && s.npcZoom);
            Assert.Equal(new object[] { "Ben", "Ben", "Hi", "male", "voice", 2 }, new object[] { s.npcHeaderText, s.npcName, s.text, s.gender, s.npcFace, s.npc_id });

            // Template for me elements: each case replaces FILTERS and TEXTS, and a filters entry
            // must end in a comma to keep the JSON valid.
            const string me = "{\"plan\":{FILTERS\"elements\":[{\"type\":\"me\",\"speaker\":true,\"name_alias\":\"Alex\",TEXTS}]}}";
            s = Parse(me.Replace("FILTERS", "").Replace("TEXTS", "\"texts\":{\"a1\":{\"text\":\"Hi\"}}"));
            Assert.True(s.sceneHasMe && !s.sceneHasMeThoughts && s.npcHeaderText == "Alex" && s.text == "Hi");
            // The thoughts filter makes the me line a thought and clears sceneHasMe.
            s = Parse(me.Replace("FILTERS", "\"filters\":[\"thoughts\"],").Replace("TEXTS", "\"texts\":{\"a1\":{\"text\":\"Hm\"}}"));
            Assert.True(s.sceneHasMeThoughts && !s.sceneHasMe && s.text == "Hm");
            // Texts a1 and a3 become the answers "Yes" and "No" in key order, with no gap for the
            // missing a2.
            s = Parse(me.Replace("FILTERS", "").Replace("TEXTS", "\"texts\":{\"a1\":{\"text\":\"Yes\"},\"a3\":{\"text\":\"No\"}}"));
            Assert.Equal(new[] { "Yes", "No" }, s.answerTexts);
            // An inputs block instead of texts opens the input panel with its placeholder.
            s = Parse(me.Replace("FILTERS", "").Replace("TEXTS", "\"inputs\":{\"a1\":{\"label\":\"name\",\"placeholder\":\"Your name\"}}"));
            Assert.True(s.sceneHasInputPanel && s.sceneInputPanelPlaceholderText == "Your name");

            // Here events sits beside plan, and its chapter block gives completion and the next
            // chapter number.
            s = Parse("{\"plan\":{\"modes\":[\"call\"]},\"events\":{\"chapter\":{\"state\":\"completed\",\"next\":2}}}");
            Assert.True(s.isCallMode && s.endOfChapter_Completed && s.endOfChapter_Next == 2);
        }

        // The server answers an error for the SMS history of a character it does not know.
        [Fact]
        public void PhoneComesInWhenItsHistoryFails()
        {
            var game = GameDriver.Guest();
            game.Do("tap ChapterScreen.PlayButtonClickEvent");
            // Character 99 gets an error for its SMS history; SetupMe runs as a coroutine hosted
            // on GamePlayScreen.
            GamePlayPhoneSMS.instance.ShowPhoneInAnim(99);
            GamePlayScreen.instance.StartCoroutine(GamePlayPhoneSMS.instance.SetupMe("Alex", "Anyone there?"));
            game.Run(3);
            // Both the error text and the player's message must show after three seconds, so the
            // phone still came in despite the failed history.
            Assert.Contains("\"Unknown character.\"", game.Screen);
            Assert.Contains("\"Anyone there?\"", game.Screen);
        }
    }
}
