using Assets.Scripts.GamePlay;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Gameplay (data/chapters.json): chapter 1 walks every kind of step in 12 answers, which is all the energy a new
    // user has (2 premium, 10 daily); chapter 2 follows it, chapter 3 (season 2) follows chapter 2.
    public class GameplayTests
    {
        static GamePlayScreenState Parse(string payload)
        {
            GamePlayScreenState state;
            new GameV3SceneParser().Parse(JsonUtility.FromJson<ChapterDataResponse.RootObject>("{\"payload\":" + payload + "}"), out state);
            return state;
        }

        [Fact]
        public void ParserMapsEachElementKind()
        {
            var s = Parse("{\"place\":{\"token\":\"park\"},\"plan\":{\"functions\":[{\"method\":\"weather\",\"parameters\":[\"rain\",\"fire\"]}],"
                + "\"events\":[{\"name\":\"image\",\"file\":\"pic.png\"},{\"name\":\"sound\",\"file\":\"s.wav\"},{\"name\":\"vibrate\",\"parameters\":[\"200\"]}],"
                + "\"elements\":[{\"type\":\"narrative\",\"speaker\":true,\"texts\":{\"a0\":{\"text\":\"Rain. \"},\"a1\":{\"text\":\"<b>Wind.</b>\"}}},"
                + "{\"type\":\"npc\",\"name\":\"Ben\",\"npc_id\":2,\"media\":{\"token\":\"ben\",\"image\":\"ben.png\"}},"
                + "{\"type\":\"npc\",\"name\":\"Anna\",\"npc_id\":1,\"media\":{\"token\":\"anna\",\"image\":\"anna.png\"},\"animation\":{\"name\":\"anna\"}}]}}");
            Assert.True(s.sceneHasNarrative);
            Assert.Equal("Rain. Wind.", s.text);
            Assert.Equal("park", s.sceneBackgroundUrl);
            Assert.True(s.weather.isWeatherRain && s.weather.isWeatherFire && !s.weather.isWeatherSnow);
            Assert.Equal(new[] { "pic.png", "s.wav", "0,200,25" }, new[] { s.events_imageUrl, s.events_soundUrl, s.events_vibrationPlan });
            Assert.Equal("ben", s.characters[0].mediaUrl);
            Assert.True(s.characters[1].isAnimation && s.characters[1].mediaUrl == "anna");

            s = Parse("{\"plan\":{\"modes\":[\"sms\"],\"npc_id\":2,\"elements\":[{\"type\":\"npc\",\"speaker\":true,\"name\":\"Ben\",\"gender\":\"male\","
                + "\"face\":\"voice\",\"zoom\":true,\"texts\":{\"a1\":{\"text\":\"Hi\"}}}]}}");
            Assert.True(s.sceneHasNPC && s.isSMSMode && !s.isCallMode && s.npcZoom);
            Assert.Equal(new object[] { "Ben", "Ben", "Hi", "male", "voice", 2 }, new object[] { s.npcHeaderText, s.npcName, s.text, s.gender, s.npcFace, s.npc_id });

            const string me = "{\"plan\":{FILTERS\"elements\":[{\"type\":\"me\",\"speaker\":true,\"name_alias\":\"Alex\",TEXTS}]}}";
            s = Parse(me.Replace("FILTERS", "").Replace("TEXTS", "\"texts\":{\"a1\":{\"text\":\"Hi\"}}"));
            Assert.True(s.sceneHasMe && !s.sceneHasMeThoughts && s.npcHeaderText == "Alex" && s.text == "Hi");
            s = Parse(me.Replace("FILTERS", "\"filters\":[\"thoughts\"],").Replace("TEXTS", "\"texts\":{\"a1\":{\"text\":\"Hm\"}}"));
            Assert.True(s.sceneHasMeThoughts && !s.sceneHasMe && s.text == "Hm");
            s = Parse(me.Replace("FILTERS", "").Replace("TEXTS", "\"texts\":{\"a1\":{\"text\":\"Yes\"},\"a3\":{\"text\":\"No\"}}"));
            Assert.Equal(new[] { "Yes", "No" }, s.answerTexts);
            s = Parse(me.Replace("FILTERS", "").Replace("TEXTS", "\"inputs\":{\"a1\":{\"label\":\"name\",\"placeholder\":\"Your name\"}}"));
            Assert.True(s.sceneHasInputPanel && s.sceneInputPanelPlaceholderText == "Your name");

            s = Parse("{\"plan\":{\"modes\":[\"call\"]},\"events\":{\"chapter\":{\"state\":\"completed\",\"next\":2}}}");
            Assert.True(s.isCallMode && s.endOfChapter_Completed && s.endOfChapter_Next == 2);
        }

        // The server answers an error for the SMS history of a character it does not know.
        [Fact]
        public void PhoneComesInWhenItsHistoryFails()
        {
            var game = new GameDriver();
            game.Do("tap TitleScreen.PlayClickEvent");
            game.Do("tap ChapterScreen.PlayButtonClickEvent");
            GamePlayPhoneSMS.instance.ShowPhoneInAnim(99);
            GamePlayScreen.instance.StartCoroutine(GamePlayPhoneSMS.instance.SetupMe("Alex", "Anyone there?"));
            game.Run(3);
            Assert.Contains("\"Unknown character.\"", game.Screen);
            Assert.Contains("\"Anyone there?\"", game.Screen);
        }
    }
}
